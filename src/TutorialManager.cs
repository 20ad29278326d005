/*
 * Steps through a list of tutorial pages: Start shows the first page, each Next stops the current
 * page's highlight pulse and shows the following one, and Skip or the last page's button load
 * HomeScene. Each page sets the title and wrapped description, pulses its highlight objects and
 * runs its onDisplay event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TutorialManager : MonoBehaviour {

    
    public GameObject nextBtn;
    public GameObject rightBtn;
    public GameObject skipBtn;

    public TextMeshProUGUI titleUI;
    public TextMeshProUGUI messageUI;
    public List<PageInfo> pages;
    /// <summary>
    /// -1 before Start, so the first Next lands on page 0 without stopping any tween.
    /// </summary>
    public int currentPageIndex = -1;
    void Start()
    {
        Next();
    }


    [ContextMenu("Next")]
    public void Next()
    {
        if(currentPageIndex>=0){
            pages[currentPageIndex].StopTween();
        }
        currentPageIndex++;
        SetPage();
    }

    public void Skip()
    {
        GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene",0);
    }


    public void Right()
    {
        GeneralFunction.intance.LoadSceneWithLoadingScreen("HomeScene",0);
    }


    private void SetPage()
    {
        // Past the last page nothing is shown or changed.
        if(currentPageIndex < pages.Count){
            pages[currentPageIndex].StartTween();
            messageUI.text = pages[currentPageIndex].discription.WrapText(50);
            titleUI.text = pages[currentPageIndex].title;

            if(pages[currentPageIndex].onDisplay!=null)
                pages[currentPageIndex].onDisplay.Invoke();

            // On the last page only the finish button shows; earlier pages show Next and Skip
            // instead.
            if(currentPageIndex == pages.Count-1){
                rightBtn.SetActive(true);
                
                nextBtn.SetActive(false);
                skipBtn.SetActive(false);
            }else{
                rightBtn.SetActive(false);

                nextBtn.SetActive(true);
                skipBtn.SetActive(true);
            }
        }
    }

}



[System.Serializable]
public class PageInfo{
    public string title;
    public string discription;
    public List<GameObject > highLightObjects;
    public float scaleAmount=1.2f;

    public UnityEngine.Events.UnityEvent onDisplay;

    public void StartTween(){
         highLightObjects.ForEach((obj)=>{
            // Each highlight scales to scaleAmount (1.2 by default) over 0.3 s and back, looping
            // until StopTween.
            if(obj != null) LeanTween.scale(obj,Vector3.one * scaleAmount,.3f).setLoopPingPong();

        });
    }
    public void StopTween(){
        highLightObjects.ForEach((obj)=>{
            if(obj != null) LeanTween.cancel(obj);
            LeanTween.scale(obj, Vector3.one ,.3f);

        });
    }
}
