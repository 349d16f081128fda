/*
 * Shows the detail window for one data element of the SearchMapData scene passed in via the
 * argument dictionary. ShowAsync refreshes the data and looks the element up by name. It loads its
 * detail textures, slides the window in, fills the header, picture, category and text, and binds
 * the buttons. Every button closes the window and either stops there or asks the data scene to
 * show a category, a linked entry or the same entry. The state field tracks whether the window is
 * open. Input is locked for the whole of ShowAsync once the element is found.
 */
using System.Collections;
using DG.Tweening;
using UniRx;

namespace SearchMapScenes.Data
{
    //  航海報・自作データ ウィンドウ
    public class SearchMapDataWindow : SceneBase
    {
        public enum State
        {
            Close,
            Open,
        }
        /// <summary>
        /// Set to Open once an element is found in ShowAsync, and back to Close by Close.
        /// </summary>
        public State state;
        SearchMapData dataScene;
        UnityEngine.UI.Button buttonHeaderCategory;
        UnityEngine.UI.Button buttonShowEnable;
        //=================================================
        public override IEnumerator PrepareAsync()
        {
            // The argument must be a dictionary holding the owning SearchMapData under
            // "dataScene", or preparation fails.
            var dict = argument as System.Collections.Generic.Dictionary<string, object>;
            dataScene = (SearchMapData)dict["dataScene"];
            buttonHeaderCategory = GetComponentInChildren<UnityEngine.UI.Button>("button_headercategory");
            buttonShowEnable = GetComponentInChildren<UnityEngine.UI.Button>("button_Wdataview");
            yield break;
        }
        //------------------------------------
        //  表示
        public void Show(string name)
        {
            ShowAsync(name).ToObservable().StartAsCoroutine();
        }
        public IEnumerator ShowAsync(string name)
        {
            dataScene.UpdateDataElements();//データが更新されているかもしれないので取得しておく
            DataElement dataElement;
            // An unknown name only logs; the window is not opened and no lock is taken.
            if (!dataScene.TryGetDataElement(name, out dataElement))
            {
                UnityEngine.Debug.Log("not found " + name);
                yield break;
            }

            state = State.Open;
            // The returned level is passed back when the lock is popped at the end.
            var level = main.LockEventSystem();

            bool enableHeaderPicture = !string.IsNullOrEmpty(dataElement.detailTextureName);
            SpriteDictionary spriteDetailDict = null;
            // The sprite dictionary is filled by the callback when the loading coroutine
            // completes.
            yield return dataScene.LoadDetailTextureAsync(dataElement, (dict) => { spriteDetailDict = dict; });

            gameObject.SetActive(true);
            // A zero-duration tween puts the window at anchored X 1, then it moves to 0.5 over 0.1
            // seconds.
            GetComponentInChildren<UnityEngine.RectTransform>("window").DOAnchorPosX(1, 0);
            GetComponentInChildren<UnityEngine.RectTransform>("window").DOAnchorPosX(0.5f, 0.1f);
            GetComponentInChildren<UnityEngine.UI.Text>("text_headername").text = dataElement.displayName;
            GetComponentInChildren<UnityEngine.UI.Text>("text_headerno").text = " " + dataElement.serialCode;
            //画像の表示／非表示
            {
                UnityEngine.Sprite sprite = null;
                var img = GetComponentInChildren<UnityEngine.UI.Image>("img_headerpic");
                var txt = GetComponentInChildren<UnityEngine.UI.Text>("text_noimage");
                // The && short-circuits, so the sprite dictionary is only read when the element
                // names a detail texture. A missing sprite falls back to the "no image" text.
                if (enableHeaderPicture && !spriteDetailDict.TryGetValue(dataElement.detailMainSpriteName, out sprite))
                {
                    enableHeaderPicture = false;
                }
                if (enableHeaderPicture)
                {
                    txt.enabled = false;
                    img.enabled = true;
                    img.sprite = sprite;
                }
                else
                {
                    txt.enabled = true;
                    img.enabled = false;
                }
            }
            CategoryInfo nowCategory = dataElement.category;
            GetComponentInChildren<UnityEngine.UI.Text>("TextCategory").text = nowCategory.displayName;
            GetComponentInChildren<UnityEngine.UI.Image>("ImageCategory").sprite = nowCategory.spriteIcon;

            // The category header returns to the list of this element's category.
            WindowSetting.setButtonOnClick(buttonHeaderCategory, WindowSetting.SePattern.Conf, () => {
                Close();
                dataScene.Show(nowCategory.name);
            });

            GetComponentInChildren<UnityEngine.UI.Text>("text_headerexp").text = dataElement.text;
            // Tapping a tagged area in the description opens the entry named by the tag's
            // argument.
            WindowSetting.setTipsOnClick(GetComponentInChildren<Utage.UguiNovelTextEventTrigger>("text_headerexp"),
                WindowSetting.SePattern.Conf, (Utage.UguiNovelTextHitArea tagArea) => {
                    Close();
                    dataScene.Show(tagArea.Arg);
                });

            // Closes and re-shows the same entry name through the data scene.
            WindowSetting.setButtonOnClick(buttonShowEnable, WindowSetting.SePattern.Conf, ()=> {
                Close();
                dataScene.Show(name);
            });
            WindowSetting.setButtonOnClick(GetComponentInChildren<UnityEngine.UI.Button>("button_Wbk"),
                WindowSetting.SePattern.Cancel, () => { Close(); });
            WindowSetting.setButtonOnClick(GetComponentInChildren<UnityEngine.UI.Button>("button_Wclose"),
                WindowSetting.SePattern.Cancel, () => { Close(); });

            main.PopLockEventSystem(level);
        }
        void Close()
        {
            // The panel's Y scale is collapsed to 0 before hiding.
            GetComponentInChildren<UnityEngine.RectTransform>("Panel").localScale = new UnityEngine.Vector3(1.0f, 0f, 1.0f);
            gameObject.SetActive(false);
            state = State.Close;
        }
        /// <summary>
        /// Passing false hides the show button and makes the category header non-interactive.
        /// </summary>
        public void EnableDetailButton(bool enable = true)
        {
            buttonShowEnable.gameObject.SetActive(enable);
            buttonHeaderCategory.interactable = enable;
        }
    }
}
