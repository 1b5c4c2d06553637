using System;

namespace Spookypedia {
    /// <summary>
    /// The seven traits an article has or lacks.
    /// </summary>
    [Serializable]
    public struct SpookypediaTags {
        public bool ectoplasm;
        public bool tangible;
        public bool canHaunt;
        public bool illusion;
        public bool psychicInfluence;
        public bool territorial;
        public bool electomagnetism;
    }

    /// <summary>
    /// What the tag filter asks of each of the seven traits.
    /// </summary>
    [Serializable]
    public struct SpookypediaTagRequest {
        public TagStatus ectoplasm;
        public TagStatus tangible;
        public TagStatus canHaunt;
        public TagStatus illusion;
        public TagStatus psychicInfluence;
        public TagStatus territorial;
        public TagStatus electomagnetism;
    }

    /// <summary>
    /// Same values as the states of the filter's StateButtons: 0 any, 1 with the trait, 2 without it.
    /// </summary>
    public enum TagStatus { undefined, withTag, withoutTag }

    public enum SpookypediaTag { ectoplasm, tangible, canHaunt, illusion, psychicInfluence, territorial, electomagnetism }
}
