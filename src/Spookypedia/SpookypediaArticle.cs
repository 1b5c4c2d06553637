/*
 * ScriptableObject asset for one Spookypedia entry: its type, optional subcategory, header flag,
 * localized names, tags and nested paragraphs. Name and Path are derived from these fields, and
 * Path is the sort key used for ordering and indentation.
 */
using VelrevelShared;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Serialization;

namespace Spookypedia
{
    [CreateAssetMenu(fileName="NewArticleList", menuName="Spookypedia/Article")]
    public class SpookypediaArticle : ScriptableObject
    {
        public enum Type
        {
            miscellaneous,
            ghost,
            spirit,
            poltergeist
        }
        
        [Serializable]
        public class Paragraph
        {
            [FormerlySerializedAs("localizedTitle")]
            [LocaleTab]
            public LocalizedString title;
            [FormerlySerializedAs("localizedContent")]
            [LocaleTab]
            public LocalizedString content;
            
            /// <summary>
            /// Returns "N/A" when no localized title is assigned; otherwise it looks up the entry
            /// synchronously in the selected locale.
            /// </summary>
            public string Title()
            {
                if (title.IsEmpty)
                {
                    return "N/A";
                }
                
                return LocalizationSettings.StringDatabase.GetLocalizedString(
                    title.TableReference,
                    title.TableEntryReference,
                    LocalizationSettings.SelectedLocale);
            }
        }
        
        [Serializable]
        public class ParentParagraph : Paragraph
        {
            public Paragraph[] subParagraphs;
        }

        [Space(10)]
        public Sprite illustration;
        
        [Space(5)]
        public bool differentDisplayName;
        public string displayName;
        
        [LocaleTab]
        public LocalizedString localizedDisplayName;
        
        [LocaleTab]
        public LocalizedString localizedOtherNames;
        
        [Space(7)]
        public Type type;

        [Space(7)]
        public bool hasSubCategory;

        public string subCategory;

        [Space(7)]
        public bool categoryHeader;

        public SpookypediaTags tags;
    
        public ParentParagraph[] paragraphs;
    
        /// <summary>
        /// Returns the asset name passed through Nicified unless differentDisplayName is set, in
        /// which case displayName is returned as typed.
        /// </summary>
        public string Name
        {
            get
            {
                if (!differentDisplayName)
                {
                    return name.Nicified();
                }
                else
                {
                    return displayName;
                }
            }
        }

        /// <summary>
        /// Built from the type number, an optional '.subCategory', a dot, an underscore for
        /// headers, then Name. Example: a ghost (1) with subcategory X and the header flag set
        /// gives '1.X._Name'.
        /// </summary>
        public string Path
        {
            get
            {
                string path = ((int)type).ToString();

                if (hasSubCategory)
                {
                    path += "." + subCategory;
                }

                path += ".";

                if (categoryHeader)
                {
                    path += "_";
                }

                path += Name;

                return path;
            }
        }
     
        /// <summary>
        /// When false, the article is hidden on the main page as soon as any tag filter is defined.
        /// </summary>
        public bool useTags = true;
    }
}
