using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Single modal dialog reached through static methods; Awake must run first.
/// </summary>
public class UIDialog : MonoBehaviour
{
    private static UIDialog instance;

    [SerializeField] private Text title, description;
    [SerializeField] private Transform buttonHolder;
    private Transform child;
    private System.Action normalCallback;
    private System.Action<bool> choiceCallback;

    [SerializeField] private Tween.EaseType inStyle = Tween.EaseType.BackOut;
    [SerializeField] private Tween.EaseType outStyle = Tween.EaseType.BackIn;
    [SerializeField] private float animDuration = .5f;

    private void Awake()
    {
        instance = this;
        child = transform.GetChild(0);
    }

    //Show a dialog with an okay button.
    public static void Show(string title, string description, System.Action callback)
    {
        instance.title.text = title;
        instance.description.text = description;
        instance.normalCallback = callback;

        // Button group 0 is the okay button and group 1 the yes/no pair; Deactivate hides them all
        // again.
        instance.buttonHolder.GetChild(0).gameObject.SetActive(true);
        // The scale is reset before tweening from zero, so an interrupted hide does not shrink the
        // next pop-in.
        instance.child.localScale = Vector3.one;
        Tween.Stop(instance.child.gameObject);
        // A hide still pending from the last dismissal would close this dialog.
        instance.CancelInvoke("Deactivate");
        Tween.ScaleFrom(instance.child.gameObject, Vector3.zero, instance.animDuration, instance.inStyle);
        instance.child.gameObject.SetActive(true);
        // Focuses the first button for controller or keyboard input.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(instance.buttonHolder.GetChild(0).GetChild(0).gameObject);
    }

    //Show a dialog with a yes and a no.
    public static void ShowYesNo(string title, string description, System.Action<bool> selectionCallback)
    {
        instance.title.text = title;
        instance.description.text = description;
        instance.choiceCallback = selectionCallback;

        instance.buttonHolder.GetChild(1).gameObject.SetActive(true);
        instance.child.localScale = Vector3.one;
        Tween.Stop(instance.child.gameObject);
        instance.CancelInvoke("Deactivate");
        Tween.ScaleFrom(instance.child.gameObject, Vector3.zero, instance.animDuration, instance.inStyle);
        instance.child.gameObject.SetActive(true);
        // Focuses the second child of the yes/no group.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(instance.buttonHolder.GetChild(1).GetChild(1).gameObject);
    }

    //Hides the window.
    public static void Hide()
    {
        instance.Dismiss();
    }

    //Occurs when the dialog needs to be hidden.
    public void Dismiss()
    {
        Tween.Stop(instance.child.gameObject);
        Tween.ScaleTo(instance.child.gameObject, Vector3.zero, instance.animDuration, instance.outStyle);
        // Deactivation is timed to finish with the shrink animation.
        Invoke("Deactivate", instance.animDuration);
    }

    //Executed when the okay button is pressed.
    public void OnOkay()
    {
        if (normalCallback != null) normalCallback();
        // Clearing the callback ensures it is run only once even if the button is pressed again
        // during the animation.
        normalCallback = null;
        Dismiss();
    }

    //Executed when the acccept button is pressed.
    public void OnAccept()
    {
        if (choiceCallback != null) choiceCallback(true);
        choiceCallback = null;
        Dismiss();
    }

    //Executed when the reject button is pressed.
    public void OnReject()
    {
        if (choiceCallback != null) choiceCallback(false);
        choiceCallback = null;
        Dismiss();
    }

    //Turns off all UI buttons and hides the dialog.
    private void Deactivate()
    {
        for (int i = 0; i < buttonHolder.childCount; i++)
        {
            buttonHolder.GetChild(i).gameObject.SetActive(false);
        }
        Tween.Stop(instance.child.gameObject);
        child.gameObject.SetActive(false);
    }
}
