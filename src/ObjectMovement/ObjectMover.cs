/*
 * Resolves named objects and named positions for text commands, then moves objects or turns them
 * left or right. The string-argument methods split the argument, parse it and call the typed
 * overloads, which log and return on unknown names. Movement and facing go through an IMovable
 * component when the object has one, and otherwise through the Transform extensions. Positions can
 * be dropped onto the ground below them by a downward raycast, and the scene-view gizmos also show
 * this.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace ObjectMovement
{
    public class ObjectMover : MonoBehaviour
    {
        /// <summary>
        /// Layers that the downward raycast of projected positions may hit.
        /// </summary>
        public LayerMask projectionMask;
        public SerializedDictionary<string, GameObject> objectsToMove;
        public SerializedDictionary<string, Position> positions;
        public SerializedDictionary<string, MovementSpeed> movementSpeeds;
        public MovementSpeed defaultMovementSpeed;

        /// <summary>
        /// Key into positions, read by selectedPosition; hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public string selectedPositionName;

        /// <summary>
        /// Reserved name that resolves to the GameManager's character rather than to an entry in
        /// objectsToMove.
        /// </summary>
        public string playerName = "Player";
        /// <summary>
        /// The player name is checked first, so an objectsToMove entry under that key is never
        /// returned. A dictionary entry whose value is null still returns true.
        /// </summary>
        public bool HasObject(string name, out GameObject objectToMove)
        {
            if (name == playerName)
            {
                objectToMove = GameManager.Instance.characterControl.gameObject;
                return true;
            }
            if (objectsToMove.ContainsKey(name))
            {
                objectToMove = objectsToMove[name];
                return true;
            }
            objectToMove = null;
            return false;
        }

        [System.Serializable]
        public class Position
        {
            public Vector3 position;
            public bool projectPosition;

            public Vector3 TargetPosition(LayerMask projectionMask)
            {
                // Casts down from the stored point for up to 30 units; on a miss, or when
                // projection is off, the stored point is used unchanged.
                if (projectPosition && Physics.Raycast(position, Vector3.down, out RaycastHit hit, 30, projectionMask))
                {
                    return hit.point;
                }
                return position;
            }
        }

        public Position selectedPosition
        {
            get
            {
                // Null when no dictionary is set or when the selected name has no entry.
                if (positions == null) return null;
                if (positions.ContainsKey(selectedPositionName))
                    return positions[selectedPositionName];
                return null;
            }
        }
        public Vector3 GetTargetPosition(Position position)
        {
            return position.TargetPosition(projectionMask);
        }
        public Vector3 GetTargetPosition(string positionName)
        {
            // Throws on an unknown name, so callers check positions.ContainsKey first, as the
            // string MoveTo does.
            return GetTargetPosition(positions[positionName]);
        }

        /// <summary>
        /// Move an object to a specific position
        /// </summary>
        public async Task MoveTo(GameObject gameObject, Vector3 targePosition, float baseSpeed = ObjectMovementUtility.BaseSpeed, float movementSpeed = ObjectMovementUtility.MovementSpeed, float accelerationSpeed = ObjectMovementUtility.AccelerationSpeed, UnityEngine.Events.UnityAction<float> doEveryFrame = null)
        {
            Debug.Log($"Move {gameObject.name} to {targePosition}");
            // An IMovable component takes over the move; otherwise the Transform extension moves
            // the object directly.
            if (gameObject.gameObject.TryGetComponent(out IMovable movable))
                await movable.MoveTo(targePosition, baseSpeed, movementSpeed, accelerationSpeed, doEveryFrame);
            else
                await gameObject.transform.MoveTo(targePosition, baseSpeed, movementSpeed, accelerationSpeed, doEveryFrame);
        }

        /// <summary>
        /// Move an object to a specific position
        /// </summary>
        public async Task MoveTo(string gameObjectName, string targePositionName, float baseSpeed, float movementSpeed, float accelerationSpeed, List<GameObject> watchers = null)
        {
            Debug.Log("Move " + gameObjectName + " to " + targePositionName);
            // The null test catches entries that exist but hold no object.
            if (!HasObject(gameObjectName, out GameObject gameObject) || gameObject == null)
            {
                Debug.LogError("Object " + gameObjectName + " not found");
                return;
            }
            if (!positions.ContainsKey(targePositionName))
            {
                Debug.LogError("Position " + targePositionName + " not found");
                return;
            }
            var targetPosition = GetTargetPosition(targePositionName);

            UnityEngine.Events.UnityAction<float> action = null;
            // On each frame of the move, every watcher is turned toward the mover; the step length
            // passed in is ignored.
            if (watchers != null && watchers.Count > 0)
                action = (float offset) =>
                    {
                        LookAt(watchers, gameObject);
                    };

            await MoveTo(gameObject, targetPosition, baseSpeed, movementSpeed, accelerationSpeed, action);
        }

        /// <summary>
        /// Expects object and position names, then up to three speeds, then watcher names,
        /// optionally after the keyword watchedby. Each speed is read only if the one before it
        /// parsed; any speed that is not read keeps its default.
        /// </summary>
        public async Task MoveTo(string argument)
        {
            string[] parameters = CommandUtility.GetParameters(argument);
            // Object and position names are both required; with fewer parts nothing moves.
            if (parameters.Length < 2)
            {
                Debug.LogError("Invalid argument");
                return;
            }

            float baseSpeed = ObjectMovementUtility.BaseSpeed;
            float movementSpeed = ObjectMovementUtility.MovementSpeed;
            float accelerationSpeed = ObjectMovementUtility.AccelerationSpeed;

            List<GameObject> watchers = new List<GameObject>();

            string gameObjectName = parameters[0];
            string targePositionName = parameters[1];

            // For parameters [Npc, Door, 2, watchedby, Guard], the value 2 sets baseSpeed and
            // moves indexer to 4, watchedby fails to parse as a speed, and the loop starts at
            // index 4 and adds Guard.
            int indexer = 3;

            if (parameters.Length > 2 && parameters[2].TryParseCommaDecimal(out var result1))
            {
                baseSpeed = result1;
                indexer++;
                if (parameters.Length > 3 && parameters[3].TryParseCommaDecimal(out var result2))
                {
                    movementSpeed = result2;
                    indexer++;
                    if (parameters.Length > 4 && parameters[4].TryParseCommaDecimal(out var result3))
                    {
                        indexer++;
                        accelerationSpeed = result3;
                    }
                }
            }
            if (parameters.Length > indexer)
            {
                if (parameters[indexer].ToLower() == "watchedby")
                {
                    indexer++;
                }
                // Names that HasObject cannot resolve are skipped silently.
                for (int i = indexer; i < parameters.Length; i++)
                {
                    if (HasObject(parameters[i], out GameObject objectToMove))
                    {
                        watchers.Add(objectToMove);
                    }
                }
            }
            await MoveTo(gameObjectName, targePositionName, baseSpeed, movementSpeed, accelerationSpeed, watchers);
        }

        public void LookTo(GameObject gameObject, IMovable.Direction direction)
        {
            // An IMovable decides its own facing; otherwise the x scale is flipped.
            if (gameObject.TryGetComponent(out IMovable movable))
            {
                movable.LookTo(direction);
                return;
            }
            gameObject.transform.LookTo(direction);
        }

        public void LookTo(string gameObjectName, string directionName)
        {
            if (!HasObject(gameObjectName, out GameObject gameObject))
            {
                Debug.LogError("Object " + gameObjectName + " not found");
                return;
            }
            // Parsing matches the enum's names case-sensitively, so Left does not match left.
            if (!System.Enum.TryParse(directionName, out IMovable.Direction direction))
            {
                Debug.LogError("Direction " + directionName + " not found");
                return;
            }

            LookTo(gameObject, direction);
        }

        public void LookTo(string argument)
        {
            string[] parameters = CommandUtility.GetParameters(argument);
            if (parameters.Length < 2)
            {
                Debug.LogError("Invalid argument");
                return;
            }

            string gameObjectName = parameters[0];
            string directionName = parameters[1];

            Debug.Log($"{gameObjectName} look to {directionName}");
            LookTo(gameObjectName, directionName);
        }
        public void LookAt(GameObject gameObject, GameObject target)
        {
            // Starts as left, so equal x values face left.
            var direction = IMovable.Direction.left;

            if (gameObject.transform.position.x < target.transform.position.x)
                direction = IMovable.Direction.right;

            LookTo(gameObject, direction);
        }
        public void LookAt(string gameObjectName, string targetName)
        {
            if (!HasObject(gameObjectName, out GameObject gameObject))
            {
                Debug.LogError("Object " + gameObjectName + " not found");
                return;
            }
            if (!HasObject(targetName, out GameObject taget))
            {
                Debug.LogError("Object " + targetName + " not found");
                return;
            }
            LookAt(gameObject, taget);
        }

        public void LookAt(string argument)
        {
            string[] parameters = CommandUtility.GetParameters(argument);
            if (parameters.Length < 2)
            {
                Debug.LogError("Invalid argument");
                return;
            }

            string gameObjectName = parameters[0];
            string targetName = parameters[1];

            LookAt(gameObjectName, targetName);
        }
        /// <summary>
        /// Turns each object toward the one target; the watcher callback uses this on every frame
        /// of a move.
        /// </summary>
        public void LookAt(IEnumerable<GameObject> gameObjects, GameObject target)
        {
            foreach (var gameObject in gameObjects)
            {
                LookAt(gameObject, target);
            }
        }

        /// <summary>
        /// Scene-view markers: a red sphere at each stored point and, for projected positions, a
        /// yellow line down to the raycast hit with a second sphere there.
        /// </summary>
        private void OnDrawGizmos()
        {
            foreach (var keyvalue in positions)
            {
                float size = GizmoUtility.GetGizmoSize(keyvalue.Value.position);
                Gizmos.color = Color.red;
                // Marker radius scales with the gizmo size but never exceeds 1; a size of 10 gives
                // 0.75.
                var markerRadius = Mathf.Min(1, size * 0.075f);
                Gizmos.DrawSphere(keyvalue.Value.position, markerRadius);

                if (keyvalue.Value.projectPosition)
                {
                    // Runs the real raycast, so a miss draws the yellow marker on the stored point
                    // itself.
                    Vector3 projectedPosition = GetTargetPosition(keyvalue.Value);
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(keyvalue.Value.position, projectedPosition);
                    Gizmos.DrawSphere(projectedPosition, markerRadius);
                }
            }
        }
    }
}
