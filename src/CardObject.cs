/*
 * Shows one playing card on a UI Image; each property setter stores its value and calls UpdateGUI,
 * so writing the card field directly changes no sprite until a later refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CardObject : MonoBehaviour {
    [SerializeField]
    bool _isOpen;
    public bool isOpen {
        get{
            return _isOpen;
        }
        set
        {
            _isOpen=value;
            UpdateGUI();
        }
    }
    public Card card;

    public CardType Type{
        get{
            return card.Type;
        }
        set{
            card.Type=value;
            UpdateGUI();
        }
    }
    public CardValue Value{
        get{
            return card.Value;
        }
        set{
            card.Value=value;
            UpdateGUI();
        }
    }

    void Update () {
        
    }

    public void UpdateGUI () {
        // Face-down sprite unless the card is open with a known type; otherwise loads
        // Cards/<Type>_<Value> from Resources.
        string spritePath = "Cards/Close";

        if((isOpen)&&(Type!=CardType.UNKNOWN))
            spritePath = "Cards/"+Type.ToString()+"_"+Value.ToString();

        GetComponent<Image>().sprite=Resources.Load<Sprite>(spritePath);
    }
}
