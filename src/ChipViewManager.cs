using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pot on the table (this object's position): chips fly in from the seats, the pot shows a
/// pile of chips for GameManager.RoomPotAmount, and the pile flies to the winner.
/// </summary>
public class ChipViewManager : MonoBehaviour
{
    public static ChipViewManager intance;

    public string chipPrefabPath = "Chips/Chip";
    public int maxPotChips = 20;
    public float potRadius = 0.3f;

    private List<GameObject> potChips = new List<GameObject>();

    void Awake()
    {
        intance = this;
    }

    /// <summary>
    /// A chip flies from the seat to the pot; when it lands the pile is updated.
    /// </summary>
    public void addToPotAmount(Transform from, Action onComplete, float time, float delay)
    {
        GameObject chip = NewChip();
        chip.transform.position = from.position;
        LeanTween.move(chip, transform.position, time).setDelay(delay).setOnComplete(() =>
        {
            Destroy(chip);
            UpdadeChipGroup();
            if (onComplete != null)
                onComplete();
        });
    }

    /// <summary>
    /// Every chip of the pot flies to the winner's chip container.
    /// </summary>
    public void potAmountToWinner(PlayerController player)
    {
        List<GameObject> chips = potChips;
        potChips = new List<GameObject>();
        for (int i = 0; i < chips.Count; i++)
        {
            GameObject chip = chips[i];
            LeanTween.move(chip, player.chipContainer.position, 0.5f).setDelay(i * 0.02f).setOnComplete(() => Destroy(chip));
        }
    }

    /// <summary>
    /// One chip per boot amount in the pot, at most maxPotChips, none for an empty pot.
    /// </summary>
    public void UpdadeChipGroup()
    {
        long boot = Math.Max(1, GameManager.RoomBootAmount);
        int count = GameManager.RoomPotAmount <= 0 ? 0 : (int)Math.Min(maxPotChips, (GameManager.RoomPotAmount + boot - 1) / boot);
        while (potChips.Count > count)
        {
            Destroy(potChips[potChips.Count - 1]);
            potChips.RemoveAt(potChips.Count - 1);
        }
        while (potChips.Count < count)
        {
            GameObject chip = NewChip();
            chip.transform.localPosition = new Vector3(UnityEngine.Random.Range(-potRadius, potRadius), 0, UnityEngine.Random.Range(-potRadius, potRadius));
            potChips.Add(chip);
        }
    }

    public GameObject NewChip()
    {
        return Instantiate(Resources.Load<GameObject>(chipPrefabPath), transform);
    }
}
