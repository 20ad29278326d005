// Stand-in for the Unity UI: Selectable, the base of the controls that can be made non-interactable.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
