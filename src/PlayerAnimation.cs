/*
 * Presents a seated player's avatar. It plays chip-throw and card pick-up or put-down clips on its
 * Animators and toggles the CardSeen Animator flag. It also shows or hides the three 3D cards and
 * hands thrown chips and a packed card to the shared pot view.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    public Animator playerAnimator;
    public Animator chipAnimator, cardAnimator;
    public Transform chipDropLocation;
    public List<CardObject3D> cards3d;
    public Transform neckTranform, lookTranform;
    public PlayerAnimation player;
    private Transform tempParent;
    private float speed = 2;
    public void playChipAnimation()
    {
        chipAnimator.Play("Chip Throw Animation");
    }

    public void MoveChipToPot()
    {
        ChipViewManager.intance.addToPotAmount(chipDropLocation,null,0.5f,0.3f);
    }

    public void PlayChipSound()
    {
        SoundSetting.intance.playEffectSound(GameScene.intance.chipThrowSound);
    }

    public void PeekCard()
    {
        cardAnimator.Play("Card Pick Up Animation");
    }
    
    public void PutCard()
    {
        cardAnimator.Play("Card Put Down Animation");
        playerAnimator.SetBool("CardSeen", false);
        
    }

    /// <summary>
    /// Sets the CardSeen flag that PutCard clears and shows cards3d[0] through [2], so the list
    /// needs at least three entries.
    /// </summary>
    public void CardSeenTrue() {
        playerAnimator.SetBool("CardSeen", true);
        cards3d[0].gameObject.SetActive(true);
        cards3d[1].gameObject.SetActive(true);
        cards3d[2].gameObject.SetActive(true);
    }

    public void moveFakeCardToDeck()
    {
        // A copy of the first card flies to the ChipViewManager position in 0.3 seconds and is
        // then destroyed, while the real cards are hidden.
        GameObject fakeCard = Instantiate(cards3d[0].gameObject,cards3d[0].transform.parent);
        LeanTween.move(fakeCard,ChipViewManager.intance.transform.position,0.3f).setOnComplete(()=> {
            Destroy(fakeCard);
        });
        deactiveCards();
        if (null != GameScene.intance)
        {
            SoundSetting.intance.playEffectSound(GameScene.intance.packCardSound);
        }
    }

    public void deactiveCards() {
        cards3d[0].gameObject.SetActive(false);
        cards3d[1].gameObject.SetActive(false);
        cards3d[2].gameObject.SetActive(false);
    }

    void Start()
    {
        tempParent = neckTranform.parent;
    }


    void Update()
    {
    }

}
