/*
 * Lets other code set or read one of three colours on this object's renderer material, with the
 * Col value choosing the main colour or the "_RimColor" or "_SpecColor" shader property.
 */
using UnityEngine;

public class ChangeColor : MonoBehaviour 
{
	Renderer r;
	void Awake()
	{
		// Cached once in Awake, so every call needs a Renderer on this same object.
		r = this.GetComponent<Renderer>();
	}
	public void SetColorMain(Color col, Col c)
	{
		if(c == Col.Main)
			r.material.color = col;

		if(c == Col.Rim)
			r.material.SetColor("_RimColor", col);

		if(c == Col.Spec)
			r.material.SetColor("_SpecColor", col);
	}
	public Color GetColorMain(Col c)
	{
		if(c == Col.Rim)
			return r.material.GetColor("_RimColor");

		if(c == Col.Spec)
			return r.material.GetColor("_SpecColor");

		// Any Col value other than Rim or Spec falls back to the main colour.
		return r.material.color;
	}
}
