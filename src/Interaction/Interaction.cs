/*
 * Moves thrown 2D bodies and decides how they bounce. InteractiveObject picks a bounce strategy in
 * Awake and records its velocity every physics step. On each collision with anything not tagged
 * Harpoon, it halves its fly speed and redirects along the strategy's result. Meanwhile a
 * once-per-second decay task trims velocity and fly speed by ten percent until the body stops.
 * ReflectInteraction mirrors the direction about the contact normal, and SumDirectionInteraction
 * adds the other InteractiveObject's direction, falling back to reflection.
 */
using Cysharp.Threading.Tasks;

using UnityEngine;

namespace Interaction
{
    public class InteractiveObject : MonoBehaviour
    {   
        [SerializeField]
        Interaction _interactionType;
        [SerializeField] 
        Rigidbody2D _rigidbody;


        IInteractive _interaction;

        [SerializeField]
        float _flySpeed = 0.1f;
        /// <summary>
        /// Static, so one value is shared by every InteractiveObject.
        /// </summary>
        static float _stopCoefficient = 0.5f;
        Vector2 _baseDirection;
        float _baseSpeed;

        public Vector2 Direction => _baseDirection;

        private UniTask _stopTask;

        private void Awake()
        {
            if (_interactionType == Interaction.Reflect) 
            { 
                _interaction = new ReflectInteraction();
            }
            else if (_interactionType == Interaction.SumDirection)
            {
                _interaction = new SumDirectionInteraction();
            }

            _baseSpeed = _flySpeed;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.tag != "Harpoon")
            {
                
                // Speed halves per bounce: from 0.1 it goes 0.05, 0.025, 0.0125, 0.00625,
                // 0.003125, so the fifth bounce drops below 0.005 and the body is stopped.
                _flySpeed *= _stopCoefficient;
                _rigidbody.linearVelocity = _interaction.InteractDirection(collision, _baseDirection).normalized * _flySpeed;
                _baseDirection = _rigidbody.linearVelocity;

                if (_flySpeed < 0.005)
                {
                    _rigidbody.linearVelocity = Vector2.zero;
                    _baseDirection = Vector2.zero;
                }
            }
        }

        private void FixedUpdate()
        {
            // The direction the body moves in before this step, which a bounce turns.
            _baseDirection = _rigidbody.linearVelocity;

            if (_flySpeed > 0.05f && _rigidbody.linearVelocity != Vector2.zero)
            {
                StopInMove();
            }      
        }

        private void StopInMove()
        {
            // A default UniTask reports Succeeded, so the first call starts a task, and later
            // calls start a new one only after the previous delay has finished.
            if (_stopTask.Status == UniTaskStatus.Succeeded)
            {
                _stopTask = Stopping();
            }
        }

        private async UniTask Stopping()
        {
            // At 0.9 per second from 0.1, fly speed falls to 0.09, 0.081 and so on, passing below
            // 0.05 on the seventh step, when the body is stopped.
            await UniTask.Delay(1000);

            // The body may have been destroyed during the one-second delay.
            if (_rigidbody != null)
            {
                _rigidbody.linearVelocity *= 0.9f;
                _flySpeed *= 0.9f;

                if (_flySpeed < 0.05)
                {
                    _rigidbody.linearVelocity = Vector2.zero;
                    _baseDirection = Vector2.zero;
                }
            }          
        }
    }

    public class ReflectInteraction : IInteractive
    {
        public Vector2 InteractDirection(Collision2D collision2D, Vector2 objectDirection)
        {
            // Only the first contact point is used; for example, direction (1,-1) against normal
            // (0,1) becomes (1,1).
            Vector2 normal = collision2D.contacts[0].normal;
            return Vector2.Reflect(objectDirection, normal);
        }
    }

    public class SumDirectionInteraction : IInteractive
    {
        public Vector2 InteractDirection(Collision2D collision2D, Vector2 objectDirection)
        {
            if (collision2D is not null)
            {
                InteractiveObject interactiveObject = collision2D.gameObject.GetComponent<InteractiveObject>();
                if (interactiveObject != null) 
                {
                    // The caller normalizes this sum, so only the combined heading matters, not
                    // its length.
                    return interactiveObject.Direction + objectDirection;
                }
                else
                {
                    return new ReflectInteraction().InteractDirection(collision2D, objectDirection);
                }
            }

            // The caller normalizes this, and a zero vector stays zero, so the body is stopped.
            return Vector2.zero;
        }
    }

}
