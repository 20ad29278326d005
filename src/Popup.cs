using UnityEngine;

/// <summary>
/// A dialog on its own GameObject. Open and Close play a short scale animation; the Forcefully
/// versions show or hide at once (used where popups switch every turn). isOpen changes at once in
/// both cases. current is the popup opened last with Open.
/// </summary>
public class Popup : MonoBehaviour
{
    public static Popup current;

    public float animationTime = 0.2f;

    private bool closing;

    public bool isOpen
    {
        get { return gameObject.activeSelf && !closing; }
    }

    public void Open()
    {
        OpenForcefully();
        current = this;
        transform.localScale = Vector3.one * 0.8f;
        LeanTween.scale(gameObject, Vector3.one, animationTime).setIgnoreTimeScale(true);
    }

    public void OpenForcefully()
    {
        LeanTween.cancel(gameObject);
        closing = false;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        if (!isOpen)
            return;
        closing = true;
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.one * 0.8f, animationTime).setIgnoreTimeScale(true).setOnComplete(CloseForcefully);
    }

    public void CloseForcefully()
    {
        LeanTween.cancel(gameObject);
        closing = false;
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }
}
