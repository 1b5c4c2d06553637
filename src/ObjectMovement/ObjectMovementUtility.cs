/*
 * Transform extensions that move an object frame by frame toward a point, with a speed that ramps
 * up. They also face an object left or right by flipping its x scale. The facing helpers chain
 * together: a target point becomes a direction by comparing x values, and that direction sets the
 * scale.
 */
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace ObjectMovement
{
    public static class ObjectMovementUtility
    {
        /// <summary>
        /// Each access builds a new curve, so every MovementSpeed gets its own instance to edit.
        /// </summary>
        public static AnimationCurve AccelerationCurve
            => new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(1, 1, 0, 0));

        public static AnimationCurve DecelerationCurve
            => new AnimationCurve(new Keyframe(0, 1, 0, 0), new Keyframe(1, 0, -2, -2));

        public const float BaseSpeed = 3;
        public const float MovementSpeed = 6;
        public const float AccelerationSpeed = 10;

        /// <summary>
        /// Move an object to a specific position
        /// </summary>
        public static async Task MoveTo(this Transform transform, Vector3 targetPosition, float baseSpeed = BaseSpeed, float movementSpeed = MovementSpeed, float accelerationSpeed = AccelerationSpeed, UnityAction<float> doEveryFrame = null)
        {
            float speed = baseSpeed;
            // The loop stops once within 0.1 units and does not snap, so the object may rest
            // slightly off the target.
            while (Vector3.Distance(transform.position, targetPosition) > 0.1f)
            {
                // Speed ramps from baseSpeed toward movementSpeed; with the defaults, going from 3
                // to 6 at 10 per second takes 0.3 seconds.
                speed = Mathf.MoveTowards(speed, movementSpeed, accelerationSpeed * Time.deltaTime);

                transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);

                // Passes this frame's step length, which can exceed the distance actually moved on
                // the final frame.
                doEveryFrame?.Invoke(speed * Time.deltaTime);

                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            }
        }

        public static void LookTo(this Transform transform, IMovable.Direction direction)
        {
            var currentScale = transform.localScale;
            switch (direction)
            {
                case IMovable.Direction.left:
                    {
                        // Sets x to exactly -1 or 1, discarding any other x magnitude; other
                        // directions leave the scale unchanged.
                        currentScale.x = -1;
                        break;
                    }
                case IMovable.Direction.right:
                    {
                        currentScale.x = 1;
                        break;
                    }
            }
            transform.localScale = currentScale;
        }

        public static IMovable.Direction GetDirectionTo(this Vector3 from, Vector3 to)
        {
            // Equal x values count as right.
            if (from.x - to.x > 0)
                return IMovable.Direction.left;
            return IMovable.Direction.right;
        }
        public static IMovable.Direction GetDirectionTo(this Transform transform, Vector3 to)
        {
            return transform.position.GetDirectionTo(to);
        }
        public static void LookTo(this Transform transform, Vector3 targetPosition)
        {
            transform.LookTo(transform.GetDirectionTo(targetPosition));
        }
    }
}
