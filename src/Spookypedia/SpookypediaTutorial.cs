/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Spookypedia{
    public class SpookypediaTutorial : MonoBehaviour {
    }
}
