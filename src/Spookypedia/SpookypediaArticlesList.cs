/*
 * Asset list of SpookypediaArticle items, with localization tables and a list of recurring text
 * entries. Sort orders items by each article's Path, the same key MainPageManager sorts by.
 */
using AYellowpaper.SerializedCollections;
using VelrevelShared;
using SaveSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.Serialization;

namespace Spookypedia {
    [CreateAssetMenu(fileName = "NewArticleList", menuName = "Spookypedia/Article List")]
    public class SpookypediaArticlesList : ScriptableObjectList<SpookypediaArticle> {

        [HideInInspector]
        public bool showTagsTable;
        public LocalizedStringTable spookypediaTable;

        [Serializable]
        public struct RecurentTextEntry : ITagged<string> {
            public string text;

            public string key;

            /// <summary>
            /// Exposes the text itself as the ITagged key.
            /// </summary>
            public string Tag => text;
        }

        public List<RecurentTextEntry> recurentTextEntries;
        
        public LocalizedStringTable ghostsTable;
        public LocalizedStringTable spiritsTable;
        public LocalizedStringTable poltergeistsTable;
        public LocalizedStringTable miscellaneousTable;

        /// <summary>
        /// Replaces itemList with a new sorted list instead of sorting it in place.
        /// </summary>
        public override void Sort() {
            itemList =
                itemList.OrderBy(obj => obj.Path)
                .ToList();
        }
    }
}
