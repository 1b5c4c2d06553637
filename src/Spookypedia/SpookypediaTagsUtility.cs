/*
 * Extension methods that compare a tag request against an article's seven boolean tags and
 * summarize a request. Each request field is a TagStatus: undefined accepts anything, withTag
 * requires the tag, and withoutTag requires its absence. MatchTags passes only when every field
 * matches. HasDefinedTags and DefinedCount look for fields that are not undefined, and HasTag
 * tests one field chosen by a SpookypediaTag.
 */
using UnityEngine;

namespace Spookypedia {
    public static class SpookypediaTagsUtility {

        /// <summary>
        /// Any TagStatus value other than the three handled returns false.
        /// </summary>
        public static bool MatchTag(this TagStatus tagRequest, bool tag) {
            switch(tagRequest) {
                case TagStatus.undefined:
                    return true;
                case TagStatus.withTag:
                    return tag;
                case TagStatus.withoutTag:
                    return !tag;
            }
            return false;
        }

        /// <summary>
        /// Stops at the first failing field. Example: a request with ectoplasm withTag, tangible
        /// withoutTag and all other fields undefined matches an article with ectoplasm true and
        /// tangible false, whatever its other tags are.
        /// </summary>
        public static bool MatchTags(this SpookypediaTags tags, SpookypediaTagRequest tagRequest) {

            if(!tagRequest.ectoplasm.MatchTag(tags.ectoplasm)) {
                return false;
            }

            if(!tagRequest.tangible.MatchTag(tags.tangible)) {
                return false;
            }

            if(!tagRequest.canHaunt.MatchTag(tags.canHaunt)) {
                return false;
            }

            if(!tagRequest.illusion.MatchTag(tags.illusion)) {
                return false;
            }

            if(!tagRequest.psychicInfluence.MatchTag(tags.psychicInfluence)) {
                return false;
            }

            if(!tagRequest.territorial.MatchTag(tags.territorial)) {
                return false;
            }

            if(!tagRequest.electomagnetism.MatchTag(tags.electomagnetism)) {
                return false;
            }


            return true;
        }

        public static bool IsDefined(this TagStatus tagRequest) {
            if(tagRequest != TagStatus.undefined) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Return if the request is not a empty one
        /// </summary>
        public static bool HasDefinedTags(this SpookypediaTagRequest tagRequest) {

            // Returns at the first defined field, so a request with every field undefined gives
            // false, which MainPageManager treats as no filter.
            if(tagRequest.ectoplasm.IsDefined()) {
                return true;
            }

            if(tagRequest.tangible.IsDefined()) {
                return true;
            }

            if(tagRequest.canHaunt.IsDefined()) {
                return true;
            }

            if(tagRequest.illusion.IsDefined()) {
                return true;
            }

            if(tagRequest.psychicInfluence.IsDefined()) {
                return true;
            }

            if(tagRequest.territorial.IsDefined()) {
                return true;
            }

            if(tagRequest.electomagnetism.IsDefined()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts the fields that are not undefined, giving a result from 0 to 7.
        /// </summary>
        public static int DefinedCount(this SpookypediaTagRequest tagRequest) {

            int count = 0;

            if(tagRequest.ectoplasm.IsDefined()) {
                count++;
            }

            if(tagRequest.tangible.IsDefined()) {
                count++;
            }

            if(tagRequest.canHaunt.IsDefined()) {
                count++;
            }

            if(tagRequest.illusion.IsDefined()) {
                count++;
            }

            if(tagRequest.psychicInfluence.IsDefined()) {
                count++;
            }

            if(tagRequest.territorial.IsDefined()) {
                count++;
            }

            if(tagRequest.electomagnetism.IsDefined()) {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Counts the fields equal to the given status; StatusCount(undefined) plus DefinedCount
        /// always equals 7.
        /// </summary>
        public static int StatusCount(this SpookypediaTagRequest tagRequest, TagStatus status) {

            int count = 0;

            if(tagRequest.ectoplasm == status) {
                count++;
            }

            if(tagRequest.tangible == status) {
                count++;
            }

            if(tagRequest.canHaunt == status) {
                count++;
            }

            if(tagRequest.illusion == status) {
                count++;
            }

            if(tagRequest.psychicInfluence == status) {
                count++;
            }

            if(tagRequest.territorial == status) {
                count++;
            }

            if(tagRequest.electomagnetism == status) {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Compares the one chosen field with status, which defaults to withTag; an unknown tag
        /// value returns false.
        /// </summary>
        public static bool HasTag(this SpookypediaTagRequest tagRequest, SpookypediaTag tag, TagStatus status = TagStatus.withTag) {
            switch(tag) {
                case SpookypediaTag.ectoplasm:
                    return status == tagRequest.ectoplasm;
                case SpookypediaTag.tangible:
                    return status == tagRequest.tangible;
                case SpookypediaTag.canHaunt:
                    return status == tagRequest.canHaunt;
                case SpookypediaTag.illusion:
                    return status == tagRequest.illusion;
                case SpookypediaTag.psychicInfluence:
                    return status == tagRequest.psychicInfluence;
                case SpookypediaTag.territorial:
                    return status == tagRequest.territorial;
                case SpookypediaTag.electomagnetism:
                    return status == tagRequest.electomagnetism;
            }

            return false;
        }
    }
}
