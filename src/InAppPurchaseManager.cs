using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;
#if !UNITY_EDITOR
using UnityEngine.Purchasing.Security;
#endif

public class InAppPurchaseManager : MonoBehaviour, IStoreListener
{
    public Popup inAppPopup;
    public Toggle buyChipToggle;
    public Toggle buyGoldToggle;
    public Toggle buyDiamondToggle;
    public Toggle convertDiamondToggle;
    public AudioClip IAPSuccessClip;

    [Header("Convert Diamond Popup")]
    public Popup convertDiamondPopup;
    public TextMeshProUGUI CD_diamonds, CD_chips;
    public Button CD_convert;
    [Header("Convert Diamond")]
    public Transform convertDiamondContent;
    public GameObject convertDiamondPrefab;
    public List<ConvertDiamondOption> convertDiamondList;

    [Header("Buy Silver")]
    public Transform buySilverContent;
    public GameObject buySilverPrefab;

   
    [Header("Buy Gold")]
    public Transform buyDiamondContent;
    public GameObject buyDiamondPrefab;
    
    [Header("Buy Gold")]
    public Transform buyGoldContent;
    public GameObject buyGoldPrefab;

    public static InAppPurchaseManager intance;

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.



    private static Action<JSONObject> sd;

   
    private void Awake()
    {

        if (intance == null)
        {
            intance = this;
            for (int i = buySilverContent.childCount - 1; i >= 0; i--)
            {
                Destroy(buySilverContent.GetChild(i).gameObject);
            }
            for (int i = buyGoldContent.childCount - 1; i >= 0; i--)
            {
                Destroy(buyGoldContent.GetChild(i).gameObject);
            }
            setupDiamondTab();
            StartCoroutine(getInAppDetail());
        }
    }


    IEnumerator getInAppDetail()
    {
        yield return new WaitForSeconds(1);
        yield return WebSeviceData.intance.getInAppDetailWebService();
        if (WebSeviceData.inAppDetails != null)
        {
            if (WebSeviceData.inAppDetails.StatusCode == 200)
            {
                InitializePurchasing();
            }
            ExtentionMethods.Log("Data : " + WebSeviceData.inAppDetails);
        }

        else {
			yield return new WaitForSeconds(5);
		}
    }


    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        buyChipToggle.gameObject.SetActive(false);
        buyGoldToggle.gameObject.SetActive(false);
        buyDiamondToggle.gameObject.SetActive(false);
        foreach (JSONObject jSON in WebSeviceData.inAppDetails.Content.GetField("InAppList").list)
        {
            string id = jSON.GetField("Id").MyStr;
            builder.AddProduct(id, ProductType.Consumable, new IDs() { { jSON.GetField("IosStoreId").MyStr, AppleAppStore.Name }, { jSON.GetField("AndroidStoreId").MyStr, GooglePlay.Name } });
            GameObject go = null;
            if (jSON.GetField("CurrencyType").i == 0)
            {
                go = Instantiate(buySilverPrefab, buySilverContent);
                buyChipToggle.gameObject.SetActive(true);
            }
            else if (jSON.GetField("CurrencyType").i == 1)
            {
                go = Instantiate(buyGoldPrefab, buyGoldContent);
                buyGoldToggle.gameObject.SetActive(true);
            }
            else
            {
                go = Instantiate(buyDiamondPrefab, buyDiamondContent);
                buyDiamondToggle.gameObject.SetActive(true);
            }

            go.name = id;
            go.GetComponentsInChildren<TextMeshProUGUI>()[0].text = jSON.GetField("Label").MyStr;
            go.GetComponentsInChildren<TextMeshProUGUI>()[1].text = "₹ " + jSON.GetField("Price").i.ToString("N0");
            go.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                BuyProductID(id);
            });
        }

        ExtentionMethods.Log("------------>  " + builder.products.Count);
        UnityPurchasing.Initialize(this, builder);
    }



    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        ExtentionMethods.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        ExtentionMethods.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    void BuyProductID(string productId)
    {
        GeneralFunction.intance.loadingView2.SetActive(true);
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                ExtentionMethods.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                ExtentionMethods.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                GeneralFunction.intance.loadingView2.SetActive(false);
            }
        }
        else
        {
            ExtentionMethods.Log("BuyProductID FAIL. Not initialized.");
            GeneralFunction.intance.loadingView2.SetActive(false);
        }
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        ExtentionMethods.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        JSONObject inAppData = WebSeviceData.inAppDetails.Content.GetField("InAppList").list.Find((obj) => obj.GetField("Id").MyStr.Equals(args.purchasedProduct.definition.id));
        bool isValidTransaction = true;
#if  !UNITY_EDITOR
        var validator = new CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), UnityEngine.Purchasing.Security.AppleTangle.Data(), "com.example.teenpatti");


        try {
        IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
        Debug.Log("Receipt is valid. Contents:");
        foreach (IPurchaseReceipt p in result) {
            Debug.Log(p.productID);
            Debug.Log(p.purchaseDate);
            Debug.Log(p.transactionID);
        }
        
      }
      catch (IAPSecurityException ) {
           Debug.Log("Invalid receipt, not unlocking content");
           isValidTransaction = false;
      }
#endif
        if (inAppData != null && isValidTransaction != false)
        {
            ExtentionMethods.Log(inAppData);
            inAppPopup.Close();
            StartCoroutine(WebSeviceData.intance.InAppPurchaseWebservice(inAppData.GetField("Id").MyStr, args.purchasedProduct.transactionID));
            GameManager.LogEvent("PurchaseSuccess_" + args.purchasedProduct.definition.storeSpecificId);
        }
        else {
            inAppPopup.Close();
            GeneralFunction.intance.loadingView2.SetActive(false);
            GeneralFunction.intance.showToast("You are trying to cheat, better luck next time.", 4f);
        }
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        ExtentionMethods.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        GameManager.LogEvent("PurchaseFail_" + product.definition.storeSpecificId);
        GeneralFunction.intance.loadingView2.SetActive(false);
    }
    [ContextMenu("Show Popup")]
    public void ShowInAppPopup()
    {
        inAppPopup.Open();
		buyChipToggle.isOn=true;
    }





    public void ShowLowChipsInApp()
    {
        GeneralFunction.intance.showToast("Low Chips!", 2.5f);
        ShowInAppPopup();
    }

    public void setupDiamondTab()
    {
        for (int i = convertDiamondContent.childCount - 1; i >= 0; i--)
        {
            Destroy(convertDiamondContent.GetChild(i).gameObject);
        }
        foreach (ConvertDiamondOption cdo in convertDiamondList)
        {
            GameObject go = Instantiate(convertDiamondPrefab, convertDiamondContent);
            ConvertDiamondOption op = cdo.cloneOption();
            go.GetComponentsInChildren<TextMeshProUGUI>()[0].text = "" + op.diamonds;
            go.GetComponentsInChildren<TextMeshProUGUI>()[1].text = op.silver.ToString("N0");
            go.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                inAppPopup.Close();
                showConvertDiamondPopup(op);
            });
        }
    }


    public void showConvertDiamondPopup(ConvertDiamondOption cdo)
    {
        ConvertDiamondOption op = cdo.cloneOption();
        CD_diamonds.text = op.diamonds + "";
        CD_chips.text = op.silver.ToString("N0");
        CD_convert.onClick.RemoveAllListeners();
        CD_convert.onClick.AddListener(() =>
        {
            if (GameManager.Diamonds < cdo.diamonds)
            {
                GeneralFunction.intance.showToast("You have low Diamonds", 2.5f);
                return;
            }
            convertDiamondPopup.Close();
            convertDiamond(op);
        });
        convertDiamondPopup.Open();

    }

    public void convertDiamond(ConvertDiamondOption cdo)
    {

        JSONObject j = new JSONObject();
        j.AddField("UserId", GameManager.UserId);
        j.AddField("Diamonds", cdo.diamonds);
        j.AddField("Silver", cdo.silver);
        ExtentionMethods.Log("Client CONVERTDIAMOND : " + j);
        GeneralFunction.intance.socketIo.Emit("CONVERTDIAMOND", j.EncryptJsonObject(), (data) =>
        {
            data = data.list[0].DecryptJsonObject();
            ExtentionMethods.Log("Responce CONVERTDIAMOND : " + data);
            GameManager.Diamonds = data.Content.GetField("Diamonds").i;
            GameManager.Silver = data.Content.GetField("Silver").i;
            GameManager.Gold = data.Content.GetField("Gold").i;
            if (HomeScene.intance != null)
                HomeScene.intance.UpdateGUI();

            if (GameScene.intance != null)
                GameScene.intance.myPlayer.playerChips = GameManager.CurrentCurrency;
            GeneralFunction.intance.showToast(data.Message, 2.5f);
        });
    }
}


[System.Serializable]
public class ConvertDiamondOption
{
    public long diamonds;
    public long silver;

    public ConvertDiamondOption cloneOption()
    {
        ConvertDiamondOption c = new ConvertDiamondOption();
        c.diamonds = diamonds;
        c.silver = silver;
        return c;
    }
}

[System.Serializable]
public class BuyChipOption
{
    public long chipAmount;
    public float price;

}
