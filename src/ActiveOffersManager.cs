/*
 * Asks the server for the active offers when the screen starts and builds one UI entry per offer
 * under container. Each entry gets its title, description and a button that swaps the offers
 * screen for the payment screen. A coroutine then downloads the entry's image. Background sprites
 * are handed out in turn across the entries. The nested ActiveOffer keeps both the downloaded
 * texture and the RawImage it belongs to, so the texture is shown whichever of the two is set
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActiveOffersManager : MonoBehaviour
{
    public Transform container;
    public GameObject offerObj;
    [SerializeField]
    private Sprite[] offerBgSprites;
    /// <summary>
    /// Index of the sprite the next GetBGSprite call returns. It is reset to 0 in Start.
    /// </summary>
    private int currentBgSpriteIndex;

    List<ActiveOffer> offers = null;

    // Start is called before the first frame update
    void Start()
    {
        currentBgSpriteIndex = 0;
        GetActiveOffers();
    }

    void GetActiveOffers()
    {
        // The reply is handled by OnServerResponseFound.
        WebServices.instance.SendRequest(RequestType.GetActiveOffers, "{}", true, true, OnServerResponseFound);
    }

    void ClearChildren(Transform parent)
    {
        // Destroy takes effect only after the current frame, so childCount stays the same for the
        // whole loop and each index still points at a live child.
        for(int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    Sprite GetBGSprite()
    {
        // Returns the current sprite, then advances with wraparound. With 3 sprites, successive
        // entries get 0, 1, 2, 0, 1. An empty array would throw at the return.
        int spriteIndex = currentBgSpriteIndex;

        currentBgSpriteIndex++;
        if(currentBgSpriteIndex >= offerBgSprites.Length)
        {
            currentBgSpriteIndex = 0;
        }

        return offerBgSprites[spriteIndex];
    }

    public void OnServerResponseFound(RequestType requestType, string serverResponse,
       bool isShowErrorMessage, string errorMessage)
    {
        if (requestType == RequestType.GetActiveOffers)
        {
            // The loading screen is removed before the response is parsed.
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);

            LitJson.JsonData data = LitJson.JsonMapper.ToObject(serverResponse);
            offers = new List<ActiveOffer>();

            // Old entries are removed first, so a repeated response does not stack duplicates
            // under container.
            ClearChildren(container);

            // The response is read as a JSON array, and each element becomes one offer entry.
            for(int i = 0; i < data.Count; i++)
            {
                Transform offerTransform = Instantiate(offerObj, container).transform;
                ActiveOffer offer = new ActiveOffer(data[i]);
                // FillData runs before the download starts, so the RawImage reference is already
                // set when the texture arrives.
                offer.FillData(offerTransform);
                StartCoroutine(offer.DownloadImage());
                offerTransform.GetComponent<Image>().sprite = GetBGSprite();
                offers.Add(offer);
            }
        }
    }
    class ActiveOffer
    {
        public string title, description;

        string imageUrl;
        public Texture2D imageTex;
        RawImage img;

        public ActiveOffer(LitJson.JsonData data)
        {
            title = data["title"].ToString();
            description = data["description"].ToString();

            // An empty image field leaves imageUrl empty, which DownloadImage treats as having no
            // image.
            if (!string.IsNullOrEmpty(data["image"].ToString()))
            {
                imageUrl = GameConstants.ACTIVE_OFFER_IMAGE_BASE_URL + data["image"].ToString();
            }
            else
            {
                imageUrl = "";
            }
        }

        void SetTexture(Texture2D tex)
        {
            imageTex = tex;
            if (img != null)
            {
                // A null texture hides the RawImage and a real texture shows it.
                img.gameObject.SetActive(imageTex != null);
                img.texture = imageTex;
            }
        }

        void SetRawImage(RawImage img)
        {
            this.img = img;
            // Covers the case where the texture finished downloading before the UI element was
            // attached.
            if (imageTex != null)
            {
                this.img.texture = imageTex;
            }
        }

        public void FillData(Transform uiParent)
        {
            uiParent.Find("Title").GetComponent<Text>().text = title;
            uiParent.Find("Desc").GetComponent<Text>().text = description;

            SetRawImage(uiParent.Find("OnlineImage").GetComponent<RawImage>());
            uiParent.Find("Button").GetComponent<Button>().onClick.AddListener(delegate()
            {
                MainMenuController.instance.ToggleScreen(ScreenType.ACTIVE_OFFERS_SCREEN, false);
                MainMenuController.instance.ToggleScreen(ScreenType.PAYMENT, true);
            });
        }

        public IEnumerator DownloadImage()
        {

            Debug.LogError("Downloading image = " + imageUrl);

            if(string.IsNullOrEmpty(imageUrl))
            {
                SetTexture(null);
                yield break;
            }
           

            WWW www = new WWW(imageUrl);

            yield return www;

            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                // The download is copied into a new RGBA32 texture without mipmaps, and that copy
                // is what gets displayed.
                Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGBA32, false);
                www.LoadImageIntoTexture(texture);

                SetTexture(texture);
            }
            else
            {
                Debug.LogError("Error while downloading offer image");
                SetTexture(null);
            }
            // Runs after both the success branch and the error branch.
            www.Dispose();
        }
    }

  
}
