// Stand-in for the Unity engine: CanvasGroup (alpha, interactable, blocksRaycasts of a UI subtree).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
