/*
 * Cycles the green phase through four lights, which are the first four children. After changeRate
 * seconds the green light turns yellow, after amberLength it turns red and the next light turns
 * yellow, and after another amberLength that light turns green. Listeners are notified at the
 * start and end of each change. With changeRate 2 and amberLength 1, each direction's cycle lasts
 * 4 seconds.
 */
using System;
using UnityEngine;

//Deals with traffic lights.
public class TrafficLight : MonoBehaviour
{
    public Action onDirectionSwitched;

    [SerializeField] private Properties properties;
    [SerializeField] private Material green, yellow, red;

    private bool isChanging;
    private int direction;

    private MeshRenderer[] lights;

    //Caches the lights and starts the cycle.
    private void Awake()
    {
        // Clearing here means subscribers must add themselves after Awake, as XJunction does in
        // Start.
        onDirectionSwitched = null;
        lights = new MeshRenderer[4];

        for (int i = 0; i < 4; i++)
        {
            // Requires at least four children, each with a MeshRenderer.
            lights[i] = transform.GetChild(i).GetComponent<MeshRenderer>();
        }

        lights[0].material = green;
        Invoke("Switch", properties.changeRate);
    }

    //Switches lights.
    private void Switch()
    {
        lights[direction].material = yellow;
        isChanging = true;

        if (onDirectionSwitched != null)
        {
            onDirectionSwitched();
        }

        Invoke("SwitchDirection", properties.amberLength);
    }

    private void SwitchDirection()
    {
        lights[direction].material = red;
        // Wraps after the fourth light: direction 3 advances to 0.
        direction++;
        if (direction >= 4)
        {
            direction = 0;
        }
        lights[direction].material = yellow;

        Invoke("NextDirection", properties.amberLength);
    }

    private void NextDirection()
    {
        lights[direction].material = green;
        isChanging = false;

        if (onDirectionSwitched != null)
        {
            onDirectionSwitched();
        }

        Invoke("Switch", properties.changeRate);
    }

    public bool IsFree(Direction direction)
    {
        if (isChanging) { return false; }

        // The Direction value is compared as an int with the light index, and every direction
        // reads as blocked while a change is in progress.
        return this.direction == (int)direction;
    }

    [Serializable]
    public class Properties
    {
        public int changeRate = 2;
        public int amberLength = 1;
    }
}
