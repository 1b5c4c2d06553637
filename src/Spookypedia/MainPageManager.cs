/*
 * Drives the Spookypedia main page: article buttons split into four categories, tag filter
 * buttons, focus selection and a tag-based tutorial. SetArticlesList sorts articles by Path, fills
 * each category's buttons in order, indents miscellaneous rows by path depth, hides leftover
 * buttons and clears the tags. The SetTag handlers write each tag button's state into the shared
 * tagRequest and re-filter the spirit, ghost and poltergeist categories; miscellaneous is never
 * filtered. Outside the tutorial, tag changes can raise the second-tag and last-tag tutorial
 * events until tutorialOver becomes true.
 */
using VelrevelShared;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using SaveSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

using Cysharp.Threading.Tasks;

namespace Spookypedia {
    public class MainPageManager : SavableMonobehaviour {

        /// <summary>
        /// Pairs a fixed set of pre-made buttons with the articles assigned to them, where button i
        /// shows articles[i]. The methods here need articles to be set first, as SetArticlesList
        /// does, and need articles never to outnumber buttons.
        /// </summary>
        [System.Serializable]
        public class Category {
            public GameObject container;
            public ButtonPlus[] buttons;

            public List<SpookypediaArticle> articles { get; set; }


            /// <summary>
            /// Deactivates the buttons past the article count; for example, with 3 articles and 5
            /// buttons, buttons 3 and 4 are hidden.
            /// </summary>
            public void HideUnusedButtons() {
                for(int i = articles.Count; i < buttons.Length; i++) {
                    buttons[i].gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// With no defined tags every article is shown, because MatchTags accepts an
            /// all-undefined request. Once any tag is defined, articles with useTags false are
            /// hidden whatever their tags are.
            /// </summary>
            public void DisplayTagMatchingArticles(SpookypediaTagRequest tagsRequest, bool hasDefinedTags) {

                for(int i = 0; i < articles.Count; i++) {
                    if(hasDefinedTags && !articles[i].useTags) {
                        buttons[i].gameObject.SetActive(false);
                    }
                    else if(articles[i].tags.MatchTags(tagsRequest)) {
                        buttons[i].gameObject.SetActive(true);
                    }
                    else {
                        buttons[i].gameObject.SetActive(false);
                    }
                }
            }

            /// <summary>
            /// Touches only the buttons that have an article, so unused buttons stay hidden.
            /// </summary>
            public void SetButtonsActive(bool active) {
                for(int i = 0; i < articles.Count; i++) {
                    buttons[i].gameObject.SetActive(active);
                }
            }

            /// <summary>
            /// Scans every button in array order, unused ones included, and returns the first whose
            /// own active flag is set; activeSelf ignores whether its parents are active.
            /// </summary>
            public bool HasActiveButton(out ButtonPlus firstActiveButton) {

                foreach(ButtonPlus button in buttons) {
                    if(button.gameObject.activeSelf) {
                        firstActiveButton = button;
                        return true;
                    }
                }
                firstActiveButton = null;
                return false;
            }
        }

        public ScrollRect scrollRect;
        public Category miscellaneous;
        public Category spirits;
        public Category ghosts;
        public Category poltergeists;

        public StateButton[] tagButtons;

        /// <summary>
        /// The current filter, shared by all SetTag handlers and replaced with a fresh value by
        /// ClearTags.
        /// </summary>
        private SpookypediaTagRequest tagRequest;

        public SpookypediaTag tutorialTagA;
        public Condition tutorialConditionA;

        public SpookypediaTag tutorialTagB;
        public Condition tutorialConditionB;

        public SpookypediaTag tutorialTagC;
        public Condition tutorialConditionC;

        /// <summary>
        /// Persists under the given save key; once it is true, tag changes stop checking tutorial
        /// progress.
        /// </summary>
        public SavableBool tutorialOver = new(false, "Spookypedia.Tutorial.Over");
        public SavableString tutorialTag;
        public SavableString tutorialFirstTagName;

        public UnityEvent invalidFirstTagTutorialEvent;
        public UnityEvent validFirstTagTutorialEvent;
        public UnityEvent secondTagTutorialEvent;
        public UnityEvent lastTagTutorialEvent;

        /// <summary>
        /// Marks that the two-tag tutorial step has fired; only after that does
        /// TestForTutorialEvents look for three tags. Unlike tutorialOver, this is a plain field
        /// rather than a savable one.
        /// </summary>
        private bool secondTagFound;

        /// <summary>
        /// Returns null for any Type value outside the four listed.
        /// </summary>
        public Category GetCategoryFromType(SpookypediaArticle.Type type) {
            switch(type) {
                case SpookypediaArticle.Type.miscellaneous:
                    return miscellaneous;
                case SpookypediaArticle.Type.spirit:
                    return spirits;
                case SpookypediaArticle.Type.ghost:
                    return ghosts;
                case SpookypediaArticle.Type.poltergeist:
                    return poltergeists;
            }

            return null;
        }

        public void SetButtonsActive(bool active) {
            miscellaneous.SetButtonsActive(active);
            spirits.SetButtonsActive(active);
            ghosts.SetButtonsActive(active);
            poltergeists.SetButtonsActive(active);
        }

        /// <summary>
        /// In the tutorial, only the button whose name equals the saved tutorialTag is accepted.
        /// Any other button is set back to undefined through SetStateWithoutEvents, and its request
        /// field is left as it was. Outside the tutorial, the button state is cast straight to
        /// TagStatus, so StateButton state numbers must line up with the TagStatus values.
        /// </summary>
        void SetTag(ref TagStatus tagStatus, StateButton stateButton) {
            if(GameManager.Instance.InTutorial) {
                if(stateButton.name == tutorialTag) {

                    tagStatus = (TagStatus)stateButton.State;
                    DisplayTagMatchingArticles();

                    validFirstTagTutorialEvent.Invoke();
                }
                else {
                    stateButton.SetStateWithoutEvents((int)TagStatus.undefined);
                    invalidFirstTagTutorialEvent.Invoke();

                }
            }
            else {
                tagStatus = (TagStatus)stateButton.State;
                DisplayTagMatchingArticles();

                // Progress checks run only while the saved tutorial flag is false.
                if(!tutorialOver) {
                    TestForTutorialEvents();
                }
            }
        }

        /// <summary>
        /// Each public handler passes a reference to its own field of tagRequest, so SetTag writes
        /// into the shared request directly.
        /// </summary>
        public void SetTagEctoplasm(StateButton stateButton) {
            SetTag(ref tagRequest.ectoplasm, stateButton);
        }

        public void SetTagTangible(StateButton stateButton) {
            SetTag(ref tagRequest.tangible, stateButton);
        }

        public void SetCanHaunt(StateButton stateButton) {
            SetTag(ref tagRequest.canHaunt, stateButton);
        }

        public void SetTagIllusion(StateButton stateButton) {
            SetTag(ref tagRequest.illusion, stateButton);
        }

        public void SetTagPsychicInfluence(StateButton stateButton) {
            SetTag(ref tagRequest.psychicInfluence, stateButton);
        }

        public void SetTagTerritorial(StateButton stateButton) {
            SetTag(ref tagRequest.territorial, stateButton);
        }

        public void SetTagElectomagnetism(StateButton stateButton) {
            SetTag(ref tagRequest.electomagnetism, stateButton);
        }

        /// <summary>
        /// Resets the filter, shows every assigned button in all four categories, and sets each
        /// non-null tag button to undefined through SetStateWithoutEvents.
        /// </summary>
        public void ClearTags() {
            tagRequest = new();

            SetButtonsActive(true);

            foreach(StateButton stateButton in tagButtons) {
                stateButton?.SetStateWithoutEvents((int)TagStatus.undefined);
            }
        }

        /// <summary>
        /// Filters only spirits, ghosts and poltergeists. ForceUpdateCanvases rebuilds the layouts
        /// immediately, so the list reflects the new visibility within the same frame.
        /// </summary>
        void DisplayTagMatchingArticles() {
            var hasDefinedTags = tagRequest.HasDefinedTags();
            spirits.DisplayTagMatchingArticles(tagRequest, hasDefinedTags);
            ghosts.DisplayTagMatchingArticles(tagRequest, hasDefinedTags);
            poltergeists.DisplayTagMatchingArticles(tagRequest, hasDefinedTags);
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Counts how many of the three tutorial tags are set to withTag in the request, each
        /// counted only when its Condition evaluates as true. Example: A and C set, with both
        /// conditions true, gives 2.
        /// </summary>
        int ValidatedTutorialTags() {
            var validatedTag = 0;
            if(tutorialConditionA && tagRequest.HasTag(tutorialTagA)) {
                validatedTag++;
            }
            if(tutorialConditionB && tagRequest.HasTag(tutorialTagB)) {
                validatedTag++;
            }
            if(tutorialConditionC && tagRequest.HasTag(tutorialTagC)) {
                validatedTag++;
            }
            return validatedTag;
        }

        /// <summary>
        /// Runs two steps in order. The first time two tutorial tags validate, the second-tag event
        /// fires. After that, three validated tags set tutorialOver, raise the last event and end
        /// further checks. Both steps switch GameManager to tutorial mode.
        /// </summary>
        void TestForTutorialEvents() {
            var tagCount = ValidatedTutorialTags();

            if(!secondTagFound) {
                if(tagCount == 2) {
                    secondTagFound = true;
                    GameManager.Instance.Mode = GameManager.GameMode.tutorial;
                    secondTagTutorialEvent.Invoke();
                }
            }
            else {
                if(tagCount == 3) {
                    tutorialOver.Value = true;
                    GameManager.Instance.Mode = GameManager.GameMode.tutorial;
                    lastTagTutorialEvent.Invoke();
                }
            }
        }

        /// <summary>
        /// Waits for the LastPostLateUpdate point of the player loop before selecting, and selects
        /// nothing during the tutorial.
        /// </summary>
        private async void OnEnable() {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            if(!GameManager.Instance.InTutorial) {
                SelectButton();
            }
        }

        /// <summary>
        /// SpookypediaManager sets this when an article opens and clears it when the page closes,
        /// so returning from an article refocuses the button that opened it.
        /// </summary>
        public ButtonPlus lastButton { get; set; }

        /// <summary>
        /// Falls back in this order: spirits, ghosts, poltergeists, miscellaneous, then the first
        /// tag button. The last step needs tagButtons to hold at least one element.
        /// </summary>
        public void SelectButton() {
            if(lastButton) {
                lastButton.Select();
                return;
            }

            if(spirits.HasActiveButton(out ButtonPlus firstActiveButton)) {
                firstActiveButton.Select();
                return;
            }

            if(ghosts.HasActiveButton(out firstActiveButton)) {
                firstActiveButton.Select();
                return;
            }

            if(poltergeists.HasActiveButton(out firstActiveButton)) {
                firstActiveButton.Select();
                return;
            }

            if(miscellaneous.HasActiveButton(out firstActiveButton)) {
                firstActiveButton.Select();
                return;
            }

            tagButtons[0].Select();
        }

        /// <summary>
        /// Sorting by Path groups articles by their type-number prefix and then by subcategory, and
        /// buttons are filled in that sorted order.
        /// </summary>
        public void SetArticlesList(List<SpookypediaArticle> spookypediaArticles) {
            List<SpookypediaArticle> spookypediaArticlesNew = spookypediaArticles
                .OrderBy(obj => obj.Path)
                .ToList();

            miscellaneous.articles = new();
            spirits.articles = new();
            ghosts.articles = new();
            poltergeists.articles = new();

            int previousPadding = 0;
            HorizontalLayoutGroup previousLayoutGroup = null;

            // Articles beyond a category's button count are skipped without error.
            for(int i = 0; i < spookypediaArticlesNew.Count; i++) {
                var article = spookypediaArticlesNew[i];
                var category = GetCategoryFromType(article.type);

                if(category.articles.Count < category.buttons.Length) {
                    var button = category.buttons[category.articles.Count];
                    button.localizeStringEvent.StringReference = article.localizedDisplayName;
                    button.gameObject.SetActive(true);
                    category.articles.Add(article);

                    if(category == miscellaneous) {
                        // Indent depth is the number of dot-separated Path parts minus two, minus
                        // one more for headers. Example: '0.A.B' has 3 parts, giving depth 1 and
                        // 50 units of left padding, while the header '0.A._A' gets depth 0.
                        var currentPadding = article.Path.Split('.').Length - 2;

                        if(article.categoryHeader) {
                            currentPadding--;
                        }

                        // Padding goes on the button's parent layout group, so a button needs a
                        // HorizontalLayoutGroup parent for indentation to apply.
                        var currentLayoutGroup = button.transform.parent.GetComponent<HorizontalLayoutGroup>();
                        if(currentLayoutGroup) {
                            currentLayoutGroup.padding.left = currentPadding * 50;
                        }

                        // Adjusts the previous row. It gets 25 units of top padding when the
                        // current article is at least the third in the category and is indented
                        // deeper than the previous row; otherwise it gets 0.
                        if(previousLayoutGroup) {
                            if(category.articles.Count > 2 && previousLayoutGroup && currentPadding > previousPadding) {
                                previousLayoutGroup.padding.top = 25;
                            }
                            else {
                                previousLayoutGroup.padding.top = 0;
                            }
                        }



                        // A row without a layout group still becomes the previous row as null, so
                        // the next row skips the top-padding adjustment.
                        previousLayoutGroup = currentLayoutGroup;
                        previousPadding = currentPadding;
                    }
                }
            }

            miscellaneous.HideUnusedButtons();
            spirits.HideUnusedButtons();
            ghosts.HideUnusedButtons();
            poltergeists.HideUnusedButtons();
            // Clearing tags last reactivates every assigned button and resets the filter, so the
            // rebuilt list starts unfiltered.
            ClearTags();
        }
    }
}
