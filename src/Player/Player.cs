/*
 * Drives the player's harpoon play: firing, latching onto an object, pulling the player to it or
 * the object to the player, slowing down, and losing health on hard impacts. Input events from the
 * injected InputManager set flags, and harpoon events set or clear the target. FixedUpdate reads
 * those flags and runs at most one movement routine per step. Each routine is paced by a
 * one-second UniTask, so a new push starts only after the previous one finishes.
 */
using Cysharp.Threading.Tasks;
using GameInputActions;
using Interaction;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using VContainer;

namespace Player
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Raised when a hit takes the last point of health.
        /// </summary>
        public System.Action PlayerDeath;
        [SerializeField]
        private float _maxHarpoonDistance = 15f;

        [Header("Harpoon")]
        [SerializeField]
        private Harpoon _harpoon;
        [SerializeField]
        private Transform _harpoonTransform;
        [SerializeField]
        private Transform _harpoonStartPosition;
        [SerializeField]
        private SpriteRenderer _harpoonSprite;

        [Header("Components")]
        [Space]
        [SerializeField]
        Rigidbody2D _rigidbody;
        [SerializeField]
        SpriteRenderer _spriteRenderer;
        [SerializeField]
        Transform _startPosition;

        [Header("Parametrs")]
        [Space]
        [SerializeField]
        float _harpoonSpeed = 2;
        [SerializeField]
        float _attractBoost = 0.5f;
        [SerializeField]
        float _stopValue = 0.9f;

        [Header("Sprites - HP")]
        [Space]
        [SerializeField] 
        float _speedDamage = 0.1f;
        [SerializeField]
        Dictionary<int, Sprite> _hpToSprite = new Dictionary<int, Sprite>();

        /// <summary>
        /// Starts at 5 in Awake and counts down by one for each damaging hit.
        /// </summary>
        int _health;

        InputManager _inputManager;

        /// <summary>
        /// Set by a harpoon collision; while it is non-null the harpoon is latched, and the next
        /// Shot press pulls the player.
        /// </summary>
        GameObject _targetObject;

        bool _isShot;
        bool _isAttractPlayer;
        bool _isAttractObject;

        InteractiveObject _interactiveObject;
        Rigidbody2D _interactiveObjectRigidbody;

        /// <summary>
        /// These start as completed tasks, so the first status check in each InMove method launches
        /// a routine.
        /// </summary>
        UniTask _playerBoostTask = UniTask.CompletedTask;
        UniTask _objectBoostTask = UniTask.CompletedTask;
        UniTask _stopTask = UniTask.CompletedTask;

        /// <summary>
        /// Called by VContainer; input subscriptions are made here rather than in OnEnable and are
        /// removed in OnDisable.
        /// </summary>
        [Inject]
        void Init(InputManager inputManager)
        {
            _inputManager = inputManager;

            _inputManager.ShotPerformedAction += ShotPerformed;
            _inputManager.ShotCanceledAction += ShotCanceled;
            _inputManager.AttractPerformedAction += AttractPerformed;
            _inputManager.AttractCanceledAction += AttractCanceled;
        }

        private void Awake()
        {         
            // Passes the start point, sprite, range and speed the harpoon needs; HarpoonReset then
            // hides it at the start point.
            _harpoon.Init(_harpoonStartPosition, _harpoonSprite, _maxHarpoonDistance, _harpoonSpeed);
            HarpoonReset();

            _health = 5;

            if (_startPosition != null) transform.position = _startPosition.position; 
        }

        private void OnEnable()
        {
            _harpoon.Collision += HarpoonCollision;
            _harpoon.HarpoonReset += HarpoonReset;
        }

        private void OnDisable()
        {
            _inputManager.ShotPerformedAction -= ShotPerformed;
            _inputManager.ShotCanceledAction -= ShotCanceled;
            _inputManager.AttractPerformedAction -= AttractPerformed;
            _inputManager.AttractCanceledAction -= AttractCanceled;

            _harpoon.Collision -= HarpoonCollision;
            _harpoon.HarpoonReset -= HarpoonReset;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {          
            // Reaching the target ends the pull, and damping of 100 brakes the body almost at
            // once, undoing the zero damping set when the pull began.
            if(collision.gameObject.Equals(_targetObject))
            {
                _isAttractPlayer = false;

                _rigidbody.linearDamping = 100;
                _rigidbody.angularDamping = 100;
            }
            
            // Every collision, including the one with the target, is checked for damage.
            CheckHealth(collision.gameObject);
        }

        private void CheckHealth(GameObject collisionObject)
        {
            Rigidbody2D collisionObjectRigidbody = collisionObject.GetComponent<Rigidbody2D>();

            if (collisionObjectRigidbody != null)
            {
                // Against moving bodies, damage uses relative speed: with _speedDamage 0.1,
                // hitting an object at rest while moving at 1.5 costs a point.
                if((collisionObjectRigidbody.linearVelocity - _rigidbody.linearVelocity).magnitude > _speedDamage)
                {
                    // From 5, hits leave 4, 3, 2 and 1 and swap sprites; the hit at 1 goes to 0
                    // and raises PlayerDeath; at 0, further hits change nothing here.
                    if(_health - 1 > 0)
                    {
                        _health--;
                        // GetValueOrDefault yields a null sprite for any health value with no
                        // entry in the map.
                        _spriteRenderer.sprite = _hpToSprite.GetValueOrDefault(_health);
                    }
                    else if(_health - 1 == 0) 
                    {
                        _health--;
                        _spriteRenderer.sprite = _hpToSprite.GetValueOrDefault(_health);
                        PlayerDeath?.Invoke();
                    }
                    
                }
            }
            else
            {
                // Against bodies without a Rigidbody2D only the player's own speed counts, and at
                // health 1 this branch raises PlayerDeath without lowering health.
                if(_rigidbody.linearVelocity.magnitude > _speedDamage)
                {
                    if (_health - 1 > 0)
                    {
                        _health--;
                        _spriteRenderer.sprite = _hpToSprite.GetValueOrDefault(_health);
                    }
                    else
                    {                  
                        PlayerDeath?.Invoke();
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // Only one routine runs per step: pulling the player takes priority over pulling the
            // object, and slowing happens only when neither pull is active.
            if (_isAttractPlayer)
            {
                PlayerBoostInMove();             
            }
            else if (_isAttractObject)
            {
                ObjectBoostInMove();
            }
            else if(_rigidbody.linearVelocity != Vector2.zero)
            {
                StopInMove();
            }

            // While the harpoon flies, Harpoon draws the rope itself; here the rope is collapsed
            // when nothing is latched and otherwise drawn to the latched harpoon.
            if(_targetObject == null && !_isShot)
            {
                _harpoon.DontDrawLine();
            }
            else
            {
                if (!_isShot)
                    _harpoon.DrawLine();
            }
        }

        private void StopInMove()
        {
            if(_stopTask.Status == UniTaskStatus.Succeeded)
            {
                _stopTask = Stopping();
            }
        }

        private async UniTask Stopping()
        {
            await UniTask.Delay(1000);
            
            if (_rigidbody != null)
            {
                // Applied once per second: with _stopValue 0.9, a speed of 1.5 becomes 1.35, then
                // 1.215 and so on, until it drops under 0.05 and snaps to zero.
                _rigidbody.linearVelocity = _rigidbody.linearVelocity * _stopValue;

                if(_rigidbody.linearVelocity.magnitude < 0.05)
                {
                    _rigidbody.linearVelocity = Vector2.zero;
                }
            }
        }


        #region Attract
        private void ObjectBoostInMove()
        {
            if(_objectBoostTask.Status == UniTaskStatus.Succeeded)
            {
                _objectBoostTask = ObjectBoost();
            }
        }

        private async UniTask ObjectBoost()
        {
            // Points from the target toward the player, so the object moves toward the player at 1
            // + _attractBoost, 1.5 by default; the velocity is set again at most once per second.
            Vector3 normalizeVector = (transform.position - _targetObject.transform.position).normalized;
            Vector2 direction = new Vector2(normalizeVector.x, normalizeVector.y).normalized;
            _interactiveObjectRigidbody.linearVelocity = (1 + _attractBoost) * direction;

            await UniTask.Delay(1000);
        }

        private void PlayerBoostInMove()
        {
                    
            if (_playerBoostTask.Status == UniTaskStatus.Succeeded)
            {
                _playerBoostTask = PlayerBoost();
            }
        }

        private async UniTask PlayerBoost()
        {
            // Points from the player toward the target; the velocity is overwritten rather than
            // added to, which keeps the pull speed fixed.
            Vector3 normalizeVector = (_targetObject.transform.position - transform.position).normalized;
            Vector2 direction = new Vector2(normalizeVector.x, normalizeVector.y).normalized;
            _rigidbody.linearVelocity = (1 + _attractBoost) * direction;

            await UniTask.Delay(1000);
        }
        #endregion

        #region Harpoon
        private void ShotPerformed()
        {           
            // A press fires when nothing is latched and no shot is in flight; with a target
            // latched it starts pulling the player, unless the object is already being pulled.
            if (_targetObject == null && !_isShot)
            {
                HarpoonReset();
                _isShot = true;

                _harpoon.Shot();
                _harpoonSprite.enabled = true;
            }
            else if(_targetObject != null && !_isAttractObject)
            {
                AttractPlayerToObject();
            }
        }

        private void ShotCanceled()
        {
            // Releasing clears the latch and both pulls; the harpoon is unparented in every case,
            // so it no longer follows an object.
            if(_targetObject != null)
            {
                HarpoonReset();
                _isAttractPlayer = false;
                _isAttractObject = false;
                _targetObject = null;
            }
            _harpoon.transform.SetParent(null);
            _interactiveObjectRigidbody = null;
        }

        private void AttractPerformed()
        {
            // Only targets carrying InteractiveObject can be pulled; a null target or one without
            // it leaves everything unchanged.
            _interactiveObject = _targetObject?.GetComponent<InteractiveObject>();

            if(_interactiveObject == null) { return; }

            // Parenting keeps the harpoon on the object while the object is pulled.
            _harpoon.transform.SetParent(_interactiveObject.transform);
            _interactiveObjectRigidbody = _interactiveObject.GetComponent<Rigidbody2D>();
            AttractObjectToPlayer();
        }

        private void AttractCanceled()
        {
            if (_targetObject != null)
            {
                HarpoonReset();
                _isAttractPlayer = false;
                _isAttractObject = false;
                _targetObject = null;
            }

            _harpoon.transform.SetParent(null);
            _interactiveObjectRigidbody = null;
        }

        private void AttractPlayerToObject()
        {
            _isAttractPlayer = true;

            // Zero damping lets the set velocity carry between boosts without being bled off.
            _rigidbody.linearDamping = 0;
            _rigidbody.angularDamping = 0;
        }

        private void AttractObjectToPlayer()
        {
            _isAttractObject = true;

            _rigidbody.linearDamping = 0;
            _rigidbody.angularDamping = 0;
        }

        private void HarpoonReset()
        {
            _isShot = false;
            _harpoonSprite.enabled = false;

            // Moves the harpoon back to its start point while it is hidden, ready for the next
            // shot.
            _harpoonTransform.position = _harpoonStartPosition.position;
        }

        private void HarpoonCollision(GameObject targetObject)
        {
            Debug.Log("Harpoon collision");

            _targetObject = targetObject;
            _isShot = false;
            
            // A non-interactive target stays stored, but the harpoon is pulled back.
            if (targetObject.tag != "InteractiveObject")
            {              
                HarpoonReset();
            }
        }
        #endregion
    }
}
