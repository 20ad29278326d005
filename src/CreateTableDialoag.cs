/*
 * Shows the create-table popup, where a slider picks a boot amount from GameManager.bootAmountList
 * and labels show the pot limit and maximum bet derived from it. The confirm button passes the
 * variation toggle and the chosen amount to the caller's callback only if the player can cover the
 * maximum bet.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreateTableDialoag : MonoBehaviour
{
    public Popup createTablePopup;
    public Toggle CTVariationToggle;
    public TextMeshProUGUI ChipsLbl, MinLbl, MaxLbl, RightLbl, LeftLbl;
    public Slider slider;
    public Button createTableBtn;
    public static CreateTableDialoag intance;

    private void Start()
    {
        intance = this;
    }

    public void ShowDialog(UnityEngine.Events.UnityAction<bool, long> onCreateTable)
    {
        slider.minValue = 0;
        // The slider runs over list indices, e.g. five amounts give 0 to 4; each value is cast to
        // int to index the list.
        slider.maxValue = GameManager.bootAmountList.Count - 1;

        ChipsLbl.text = LocalizationManager.intance.getStringWithFont("You have %s chips.").Replace("%s", GameManager.CurrentCoinSprite + " " + GameManager.CurrentCurrency.ToString("N0"));
        MinLbl.text = GameManager.CurrentCoinSprite + " " + GameManager.bootAmountList[0].ToString("N0");
        MaxLbl.text = GameManager.CurrentCoinSprite + " " + GameManager.bootAmountList[GameManager.bootAmountList.Count - 1].ToString("N0");
        // Old listeners are removed first so reopening the dialog does not stack handlers.
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(delegate { UpdateUI(); });
        slider.value = 0;
        // Called directly because setting the slider to its current value does not raise
        // onValueChanged.
        UpdateUI();

        createTablePopup.Open();
        createTableBtn.onClick.RemoveAllListeners();
        createTableBtn.onClick.AddListener(() =>
        {
            // The player needs at least 128 times the boot, e.g. 12,800 chips for a boot of 100;
            // the popup stays open when the check fails.
            if (GameManager.bootAmountList[(int)slider.value] * 128 > GameManager.CurrentCurrency)
            {
                GeneralFunction.intance.showToast(LocalizationManager.intance.getStringWithFont("You don't have sufficient chips. Please buy chips."), 2.5f);
                return;
            }
            onCreateTable(CTVariationToggle.isOn, GameManager.bootAmountList[(int)slider.value]);
            createTablePopup.Close();
        });
    }

    public void UpdateUI()
    {
        LeftLbl.text = LocalizationManager.intance.getStringWithFont("Boot amount :")+ " " + GameManager.CurrentCoinSprite + " " + GameManager.bootAmountList[(int)slider.value].ToString("N0") + "\n";
        // Pot limit is 1024 times the boot, e.g. 100 gives 102,400; the maximum bet below is 128
        // times, 12,800, the same figure the confirm check uses.
        LeftLbl.text = LeftLbl.text + LocalizationManager.intance.getStringWithFont("Pot limit :") + " " + GameManager.CurrentCoinSprite + " " + (GameManager.bootAmountList[(int)slider.value] * 1024).ToString("N0");
        // The number of blinds is fixed at 4 for every boot amount.
        RightLbl.text = LocalizationManager.intance.getStringWithFont("Number of Blinds :") + " 4\n";
        RightLbl.text = RightLbl.text + LocalizationManager.intance.getStringWithFont("Maximum bet value :") + " " + GameManager.CurrentCoinSprite + " " + (GameManager.bootAmountList[(int)slider.value] * 128).ToString("N0");
    }
}
