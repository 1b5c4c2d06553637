using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace ObjectMovement
{
    /// <summary>
    /// An object that scripted movement walks and turns itself (player, NPC) instead of having its
    /// transform moved directly.
    /// </summary>
    public interface IMovable
    {
        public enum Direction { left, right }

        Transform transform { get; }
        GameObject gameObject { get; }
        Direction LookDirection { get; set; }

        Task MoveTo(Vector3 targetPosition, float baseSpeed = ObjectMovementUtility.BaseSpeed, float movementSpeed = ObjectMovementUtility.MovementSpeed, float accelerationSpeed = ObjectMovementUtility.AccelerationSpeed, UnityAction<float> doEveryFrame = null);
        void LookTo(Direction direction);
        void LookTo(Vector3 targetPosition);
    }
}
