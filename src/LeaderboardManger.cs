/*
 * Fills the leaderboard popup with one row per player for silver and gold from
 * leaderBoardWebService, and tied chip counts share a rank. Rows are rebuilt only when
 * GameManager.needLeaderboardUpdate is set. That flag is cleared only after a 200 reply, so a
 * failed load is retried on the next open. Any other status shows just the local player as rank 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardManger : MonoBehaviour
{
    public Popup popup;
    public LeaderboardItem prefab;
    public Toggle silverToggle, goldToggle;
    public Transform silverContent, goldContent;
    public GameObject loadingView;
    public static LeaderboardManger intance;
    public void Awake()
    {
        intance = this;
    }

    public void ShowLeaderBoard()
    {
        // Otherwise the popup reopens with the rows built earlier; either way it opens on the
        // silver tab.
        if (GameManager.needLeaderboardUpdate)
        {
            StartCoroutine(setupLeaderBoard());
        }
        else
        {
            popup.Open();
        }
        silverToggle.isOn = true;
    }

    public System.Collections.IEnumerator setupLeaderBoard()
    {
        popup.Open();
        // Old rows are cleared before the request, so a network failure leaves both lists empty.
        RemoveAllObject();
        loadingView.SetActive(true);
        yield return StartCoroutine(WebSeviceData.intance.leaderBoardWebService());
        if (WebSeviceData.networkError || WebSeviceData.leaderBoardData == null)
        {
            GeneralFunction.intance.showToast("Opps! No Network.", 2.5f);
        }
        else if (WebSeviceData.leaderBoardData.StatusCode == 200)
        {
            GameManager.needLeaderboardUpdate = false;
            int rank = 0;
            // Starting below any chip count, so the first player always takes rank 1.
            long previousChips = -1;
            foreach (JSONObject jsonObject in WebSeviceData.leaderBoardData.Content.GetField("Silver").list)
            {
                var item = Instantiate(prefab, silverContent);
                // Each row is named after the player's UserId.
                item.name = jsonObject.GetField("UserId").i + string.Empty;
                item.PlayerName.text = jsonObject.GetField("Name").MyStr;
                item.PlayerChip.text = " 🔵 " + jsonObject.GetField("Silver").i.ToString("N0");

                // Rank advances only when the count changes: 500, 500, 300 give ranks 1, 1, 2.
                if (jsonObject.GetField("Silver").i != previousChips)
                {
                    rank++;
                    previousChips = jsonObject.GetField("Silver").i;
                }
                item.PlayerRank.text = string.Empty + (rank);
                item.setStatus((int)jsonObject.GetField("Status").i);
                WebSeviceData.intance.setProfileImage(item.PlayerImage,
                    jsonObject.GetField("ProfileType").i,
                    jsonObject.GetField("Gender").i,
                    jsonObject.GetField("AvatarIndex").i,
                    jsonObject.GetField("FacebookId").MyStr,
                    jsonObject.GetField("ProfileImage").MyStr);
            }

            // The counters reset so that gold ranks start again at 1.
            rank = 0;
            previousChips = -1;
            foreach (JSONObject jsonObject in WebSeviceData.leaderBoardData.Content.GetField("Gold").list)
            {
                var item = Instantiate(prefab, goldContent);
                item.name = jsonObject.GetField("UserId").i + string.Empty;
                item.PlayerName.text = jsonObject.GetField("Name").MyStr;
                item.PlayerChip.text = " 🔴 " + jsonObject.GetField("Gold").i.ToString("N0");

                if (jsonObject.GetField("Gold").i != previousChips)
                {
                    rank++;
                    previousChips = jsonObject.GetField("Gold").i;
                }
                item.PlayerRank.text = string.Empty + (rank);
                item.setStatus((int)jsonObject.GetField("Status").i);
                WebSeviceData.intance.setProfileImage(item.PlayerImage,
                    jsonObject.GetField("ProfileType").i,
                    jsonObject.GetField("Gender").i,
                    jsonObject.GetField("AvatarIndex").i,
                    jsonObject.GetField("FacebookId").MyStr,
                    jsonObject.GetField("ProfileImage").MyStr);
            }

        }
        else
        {
            // The fallback row goes only into the silver list.
            RemoveAllObject();
            var item = Instantiate(prefab, silverContent);
            item.name = GameManager.UserId;
            item.PlayerRank.text = "1";
            item.PlayerName.text = GameManager.PlayerName;
            item.PlayerChip.text = GameManager.CurrentCoinSprite + " " + GameManager.CurrentCurrency.ToString("N0");
            item.PlayerImage.texture = GameManager.PlayerProfileTexture;
            item.setStatus(1);
        }
        loadingView.SetActive(false);
    }

    void RemoveAllObject()
    {
        // Children are walked by index from the last one; Destroy takes effect at the end of the
        // frame.
        for (int i = silverContent.childCount - 1; i >= 0; i--)
        {
            Destroy(silverContent.GetChild(i).gameObject);
        }
        for (int i = goldContent.childCount - 1; i >= 0; i--)
        {
            Destroy(goldContent.GetChild(i).gameObject);
        }
    }
}
