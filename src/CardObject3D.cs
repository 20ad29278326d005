using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card on a table model (player hands, winner cards, joker). It always shows its face, like an
/// open CardObject; a missing or unknown card shows the back.
/// </summary>
public class CardObject3D : MonoBehaviour
{
    public Card card;

    public void UpdateGUI()
    {
        string spritePath = "Cards/Close";
        if (card != null && card.Type != CardType.UNKNOWN)
            spritePath = "Cards/" + card.Type.ToString() + "_" + card.Value.ToString();
        GetComponent<Image>().sprite = Resources.Load<Sprite>(spritePath);
    }
}
