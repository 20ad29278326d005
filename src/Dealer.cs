using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dealer model at the table (a prefab loaded by DealerManager): deals the cards, claps for a
/// full pot and thanks a player for a tip.
/// </summary>
public class Dealer : MonoBehaviour
{
    public string dealerName = "Dealer";
    public Animator dealerAnimator;
    public float dealInterval = 0.15f;

    private Coroutine dealCoroutine;

    /// <summary>
    /// Three passes over the seats in play, in seat order starting after the dealer's seat; each
    /// seat's next 3D card is shown with the deal sound.
    /// </summary>
    public void StartDeailingCards()
    {
        stopDealAnimation();
        dealCoroutine = StartCoroutine(DealCards());
    }

    IEnumerator DealCards()
    {
        List<PlayerController> seats = TablePlayers.FindAll(p => p.isActive && !p.isPacked);
        seats.Sort((x, y) => x.sitIndex.CompareTo(y.sitIndex));
        // After the dealer's seat; from the first seat when the dealer is not in play.
        int start = seats.FindIndex(p => p.sitIndex == GameManager.RoomDealSitIndex) + 1;
        for (int pass = 0; pass < 3; pass++)
        {
            for (int i = 0; i < seats.Count; i++)
            {
                PlayerController p = seats[(start + i) % seats.Count];
                if (!p.isActive || p.isPacked)
                    continue;
                SetTrigger("Deal");
                p.activeNextCard();
                SoundSetting.intance.playEffectSound(DealSound);
                yield return new WaitForSeconds(dealInterval);
            }
        }
        dealCoroutine = null;
    }

    public void stopDealAnimation()
    {
        if (dealCoroutine != null)
        {
            StopCoroutine(dealCoroutine);
            dealCoroutine = null;
            SetTrigger("StopDeal");
        }
    }

    public void Claping()
    {
        SetTrigger("Clap");
    }

    /// <summary>
    /// A chip flies from the player's seat to the dealer, who thanks them.
    /// </summary>
    public void TipAnimation(PlayerController player)
    {
        SetTrigger("Tip");
        GameObject chip = ChipViewManager.intance.NewChip();
        chip.transform.position = player.chipContainer.position;
        LeanTween.move(chip, transform.position, 0.5f).setOnComplete(() => Destroy(chip));
    }

    void SetTrigger(string trigger)
    {
        if (dealerAnimator != null)
            dealerAnimator.SetTrigger(trigger);
    }

    // The table of the scene in play: the game or the how-to-play demo.
    static List<PlayerController> TablePlayers
    {
        get { return GameScene.intance != null ? GameScene.intance.players : HowToPlay.intance.players; }
    }

    static AudioClip DealSound
    {
        get { return GameScene.intance != null ? GameScene.intance.cardDistrubutionSound : HowToPlay.intance.cardDistrubutionSound; }
    }
}
