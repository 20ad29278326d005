  /*
   * Adds a click listener to the Button on this GameObject that plays the shared button-click
   * sound.
   */
  using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayButtonClickSound : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => SoundSetting.intance.PlayBtnClick());
    }
}
