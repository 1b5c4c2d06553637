/*
 * Fills an encyclopedia article view from a SpookypediaArticle: the illustration, title,
 * alternative names, type label, up to three tags and a fixed set of paragraph containers.
 * DisplayArticle runs the three setters in turn and leaves focus alone. SelectFirstRoutine is a
 * separate step: it scrolls back to the top and selects the first active entry of firstSelected
 * after the frame's late updates. Localized strings are resolved at display time, except the type
 * labels, which are plain serialized strings.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine.EventSystems;

namespace Spookypedia
{
    public class ArticleDisplayManager : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public GameObject illustrationContainer;
        public Image illustration;
        public AspectRatioFitter illustrationAspectRatioFitter;
        public TMP_Text titleText;
        public GameObject otherNamesContainer;
        public TMP_Text otherNamesText;
        [LocaleTab] public LocalizedString otherNamesLabel;
        public TMP_Text typeText;
        public GameObject tagsContainer;
        public TMP_Text tag1;
        public TMP_Text tag2;
        public TMP_Text tag3;
        [LocaleTab] public LocalizedString ectoplasm;
        [LocaleTab] public LocalizedString tangible;
        [LocaleTab] public LocalizedString canHaunt;
        [LocaleTab] public LocalizedString illusion;
        [LocaleTab] public LocalizedString psychicInfluence;
        [LocaleTab] public LocalizedString territorial;
        [LocaleTab] public LocalizedString electomagnetism;
        public SpookypediaParagraph[] paragraphContainers;
        
        /// <summary>
        /// Inserted verbatim before and after each sub-paragraph title when the paragraph text is
        /// built.
        /// </summary>
        [TextArea]
        public string subtitleOpenningTag;
        [TextArea]
        public string subtitleClosingTag;

        public Selectable[] firstSelected;


        /// <summary>
        /// Type labels are plain strings, not LocalizedString, so they show the same text in every
        /// locale.
        /// </summary>
        public string miscellaneous = "";
        public string spirit = "Esprit";
        public string ghost = "Fantôme";
        public string poltergeist = "Poltergeist";

        /// <summary>
        /// Any type outside the four listed values gets an empty label.
        /// </summary>
        private string GetTypeName(SpookypediaArticle.Type type)
        {
            switch (type)
            {
                case SpookypediaArticle.Type.miscellaneous:
                    return miscellaneous;
                case SpookypediaArticle.Type.spirit:
                    return spirit;
                case SpookypediaArticle.Type.ghost:
                    return ghost;
                case SpookypediaArticle.Type.poltergeist:
                    return poltergeist;
                default:
                    return "";
            }  
        }

        /// <summary>
        /// Tags are collected in this fixed order, which decides which three SetTags can show.
        /// </summary>
        private List<string> TagNames(SpookypediaTags tags)
        {
            List<string> tagNames = new List<string>();
            if (tags.ectoplasm) tagNames.Add(ectoplasm.GetLocalizedString());
            if (tags.tangible) tagNames.Add(tangible.GetLocalizedString());
            if (tags.canHaunt) tagNames.Add(canHaunt.GetLocalizedString());
            if (tags.illusion) tagNames.Add(illusion.GetLocalizedString());
            if (tags.psychicInfluence) tagNames.Add(psychicInfluence.GetLocalizedString());
            if (tags.territorial) tagNames.Add(territorial.GetLocalizedString());
            if (tags.electomagnetism) tagNames.Add(electomagnetism.GetLocalizedString());
            return tagNames;
        }   

        /// <summary>
        /// Yields until the frame's LastPostLateUpdate, so the scroll reset and selection happen
        /// after this frame's updates rather than at the call. Being async void, it cannot be
        /// awaited by callers.
        /// </summary>
        public async void SelectFirstRoutine()
        {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            
            scrollRect.verticalScrollbar.value = 1;
            SelectFirst();
        }
        
        /// <summary>
        /// Selects the first entry in array order that is active in the hierarchy. When none is,
        /// the current selection is left unchanged.
        /// </summary>
        private void SelectFirst()
        {
            foreach (var selected in firstSelected)
            {
                if (selected.gameObject.activeInHierarchy)
                {
                    selected.Select();
                    return;
                }
            }
        }

        public void DisplayArticle(SpookypediaArticle article)
        {
            SetIllustration(article.illustration);
            SetHeader(article);
            SetParagraphes(article.paragraphs);
        }

        /// <summary>
        /// A null or destroyed sprite hides the whole illustration container instead of showing an
        /// empty image.
        /// </summary>
        private void SetIllustration(Sprite sprite)
        {
            if (sprite)
            {
                illustrationContainer.SetActive(true);
                illustration.sprite = sprite;
                illustrationAspectRatioFitter.SetRatio(illustration.sprite);
            }
            else { illustrationContainer.SetActive(false); }
        }

        private void SetHeader(SpookypediaArticle article)
        {
            // The title is framed with asterisks: a display name "Wisp" shows as "* Wisp *".
            titleText.text = "* " + article.localizedDisplayName.GetLocalizedString() + " *";

            // An empty localized other-names string hides the whole row. Otherwise the label is
            // bolded with rich text, giving "<b>Label:</b> names".
            if (string.IsNullOrEmpty(article.localizedOtherNames.GetLocalizedString()))
            {
                otherNamesContainer.SetActive(false);
            }
            else
            {
                otherNamesContainer.SetActive(true);
                otherNamesText.text = "<b>" + otherNamesLabel.GetLocalizedString() + ":</b> " + article.localizedOtherNames.GetLocalizedString();
            }
            typeText.text =  GetTypeName(article.type);
            
            SetTags(article);
        }

        private void SetTags(SpookypediaArticle article)
        {
            if (article.useTags is false)
            {
                tagsContainer.SetActive(false);
                return;
            }
            
            // With more than three active tags, only the first three in TagNames order are shown.
            // With two, tag1 and tag2 are filled and tag3 is hidden.
            List<string> activeTags = TagNames(article.tags);
            if (activeTags.Count < 1)
            {
                tagsContainer.SetActive(false);
                return;
            }
            tagsContainer.SetActive(true);
            tag1.text = activeTags[0];

            if (activeTags.Count < 2)
            {
                tag2.gameObject.SetActive(false);
                tag3.gameObject.SetActive(false);
                return;
            }
            tag2.gameObject.SetActive(true);
            tag2.text = activeTags[1];
            
            if (activeTags.Count < 3) { tag3.gameObject.SetActive(false); return; }
            tag3.gameObject.SetActive(true);
            tag3.text = activeTags[2];
        }

        /// <summary>
        /// The number of containers caps the paragraphs shown. Article paragraphs beyond it are
        /// dropped, and containers beyond the article's paragraphs are reset to "-" and hidden.
        /// </summary>
        private void SetParagraphes(SpookypediaArticle.ParentParagraph[] paragraphs)
        {
            for (int i = 0; i < paragraphContainers.Length; i++)
            {
                if (i < paragraphs.Length)
                {
                    string content = paragraphs[i].content.GetLocalizedString();
                    foreach (var child in paragraphs[i].subParagraphs)
                    {
                        // A line break separates a sub-paragraph from the text before it only when
                        // that text is not blank. With empty main content, one sub-paragraph gives
                        // opening tag, title, closing tag, a line break, then its body. With main
                        // content "Intro", the same block follows "Intro" and a line break.
                        if (!content.IsNullOrWhitespace()) content += "\n";
                        content += subtitleOpenningTag + child.title.GetLocalizedString() + subtitleClosingTag;
                        content += "\n";
                        content += child.content.GetLocalizedString();
                    }
                    
                    paragraphContainers[i].Title = paragraphs[i].title.GetLocalizedString();
                    paragraphContainers[i].Content = content;
                    paragraphContainers[i].gameObject.SetActive(true);
                }
                else
                {
                    paragraphContainers[i].Title = "-";
                    paragraphContainers[i].Content = "-";
                    paragraphContainers[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
