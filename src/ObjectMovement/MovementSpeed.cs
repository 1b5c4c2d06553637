/*
 * Turns progress along a path into a speed. An acceleration curve covers the first stretch and a
 * deceleration curve the last, and the smaller factor wins where they overlap. The resulting
 * factor is then mapped between minSpeed and maxSpeed.
 */
using UnityEngine;

namespace ObjectMovement
{
    [System.Serializable]
    public class MovementSpeed
    {
        public float minSpeed = 0.1f;
        public float maxSpeed = 7;
        public AnimationCurve accelerationCurve = ObjectMovementUtility.AccelerationCurve;
        public float accelerationDistance = 3;
        public AnimationCurve decelerationCurve = ObjectMovementUtility.DecelerationCurve;
        public float decelerationDistance = 4;

        /// <summary>
        /// Calculate the speed from the distance already covered and the total distance to cover
        /// </summary>
        public float EvaluateSpeed(float currentDistance, float totalDistance)
        {
            float speedCoefApply = 1;
            if (currentDistance <= accelerationDistance)
            {
                // Past accelerationDistance the factor stays 1; for example, 1.5 of 3 units gives
                // curve input 0.5.
                float coef = currentDistance / accelerationDistance;
                speedCoefApply = accelerationCurve.Evaluate(coef);
            }

            float remainingDistance = totalDistance - currentDistance;
            if (remainingDistance <= decelerationDistance)
            {
                // With decelerationDistance 4 and 2 units left, the curve input is 0.5, and it
                // reaches 1 at the end.
                float coef = 1 - (remainingDistance / decelerationDistance);
                speedCoefApply = Mathf.Min(speedCoefApply, decelerationCurve.Evaluate(coef));
            }

            // Lerp clamps the factor to 0..1, so a full factor gives maxSpeed and zero gives
            // minSpeed.
            speedCoefApply = Mathf.Lerp(minSpeed, maxSpeed, speedCoefApply);

            return speedCoefApply;
        }
    }
}
