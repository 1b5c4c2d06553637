/*
 * Switches the Spookypedia screen between the main page and a single-article view, and routes
 * close input and article button indices to the right view. Start hands the article list to
 * MainPageManager. The DisplayXArticle methods look up an article by its index in a category, fill
 * the article view, then switch Mode. Setting Mode toggles the two child objects; when opening an
 * article, it also records the selected button so the main page can reselect it on return.
 */
using SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

using Cysharp.Threading.Tasks;

namespace Spookypedia {
    public class SpookypediaManager : SavableMonobehaviour {

        public enum ModeEnum {
            mainPage,
            article
        }

        [SerializeField, HideInInspector]
        ModeEnum mode;

        /// <summary>
        /// The setter toggles the objects even when the value is unchanged. Switching to article
        /// reads the current EventSystem selection, so some object must be selected at that moment.
        /// </summary>
        public ModeEnum Mode {
            get {
                return mode;
            }
            set {
                mode = value;

                switch(value) {
                    case ModeEnum.mainPage:
                        mainPageManager.gameObject.SetActive(true);
                        articleDisplayManager.gameObject.SetActive(false);
                        break;
                    case ModeEnum.article:

                        mainPageManager.lastButton = EventSystem.current.currentSelectedGameObject.GetComponent<ButtonPlus>();

                        mainPageManager.gameObject.SetActive(false);
                        articleDisplayManager.gameObject.SetActive(true);

                        // During the tutorial, the tutorial event fires instead of selecting the
                        // first element of the article.
                        if(GameManager.Instance.InTutorial) {
                            tutorialSeeArticle.Invoke();
                        }else {
                            articleDisplayManager.SelectFirstRoutine();
                        }

                        break;
                }
            }
        }

        public SpookypediaArticlesList articlesList;
        public MainPageManager mainPageManager;
        public ArticleDisplayManager articleDisplayManager;

        public UnityEvent tutorialQuitEvent;

        public UnityEvent tutorialSeeArticle;

        /// <summary>
        /// From an article, this returns to the main page. From the main page, it either raises the
        /// tutorial quit event or clears the remembered button and sends PoltrManager back to its
        /// main page.
        /// </summary>
        public void CloseButton() {

            if(Mode == ModeEnum.article) {
                Mode = ModeEnum.mainPage;
            }
            else {
                if(GameManager.Instance.InTutorial) {
                    tutorialQuitEvent.Invoke();
                }
                else {
                    mainPageManager.lastButton = null;
                    GameManager.Instance.poltrManager.Mode = PoltrManager.PoltrMode.mainPage;
                }
            }
        }

        public void CloseButton(InputAction.CallbackContext context) {
            // Acts only in the performed phase, so one press closes once instead of also reacting
            // on started and canceled.
            if(context.performed) {
                CloseButton();
            }
        }

        /// <summary>
        /// Waits two LastPostLateUpdate points before setting the scrollbar to 1, which is the top
        /// for the default bottom-to-top direction.
        /// </summary>
        private async void OnEnable() {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            mainPageManager.scrollRect.verticalScrollbar.value = 1;
        }

        /// <summary>
        /// The content is filled before Mode changes, so the view is populated when it becomes
        /// active.
        /// </summary>
        public void DisplayArticle(SpookypediaArticle article) {
            articleDisplayManager.DisplayArticle(article);
            Mode = ModeEnum.article;
        }

        /// <summary>
        /// Out-of-range indices are ignored, so a button wired past the article count does nothing.
        /// </summary>
        public void DisplayArticle(MainPageManager.Category category, int index) {
            if(index < 0 || index >= category.articles.Count) {
                return;
            }

            DisplayArticle(category.articles[index]);
        }

        public void DisplayMiscellaneousArticle(int index) {
            DisplayArticle(mainPageManager.miscellaneous, index);
        }

        public void DisplaySpiritArticle(int index) {
            DisplayArticle(mainPageManager.spirits, index);
        }

        public void DisplayGhostArticle(int index) {
            DisplayArticle(mainPageManager.ghosts, index);
        }

        public void DisplayPoltergeistArticle(int index) {
            DisplayArticle(mainPageManager.poltergeists, index);
        }

        void Start() {
            mainPageManager.SetArticlesList(articlesList.itemList);
        }
    }
}
