/*
 * Wraps the title and body text components of one article paragraph and formats titles as '* Title
 * :'.
 */
using UnityEngine;

using TMPro;

namespace Spookypedia {
    public class SpookypediaParagraph : MonoBehaviour {
        public TMP_Text titleContainer;
        public TMP_Text textContainer;

        /// <summary>
        /// The getter repairs the text in place by adding any missing prefix or suffix, then strips
        /// both. Example: 'Origin' becomes '* Origin :' and the getter returns 'Origin'. A null
        /// container yields an empty string.
        /// </summary>
        public string Title {
            get {
                if(titleContainer != null) {
                    if(!titleContainer.text.StartsWith("* ")) {
                        titleContainer.text = "* " + titleContainer.text;
                    }

                    if(!titleContainer.text.EndsWith(" :")) {
                        titleContainer.text += " :";
                    }

                    var title = titleContainer.text;
                    title = title.Substring(2, title.Length-4);

                    return title;
                }
                return string.Empty;
            }
            set {
                titleContainer.text = "* " + value + " :";
            }
        }

        public string Content {
            get {
                if(textContainer != null) {
                    return textContainer.text;
                }
                return string.Empty;
            }
            set {
                textContainer.text = value;
            }
        }
    }
}
