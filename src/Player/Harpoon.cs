/*
 * Flies the harpoon and reports what it hits. Shot aims it from the mouse position and starts it.
 * Each physics step then moves it along its local up axis and draws the rope, until it hits
 * something or passes the maximum distance. A hit on an object tagged InteractiveObject raises
 * Collision and leaves the harpoon there; any other hit or an overshoot hides it, returns it to
 * the start point and raises HarpoonReset.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    public class Harpoon : MonoBehaviour
    {
        public delegate void CollisionWithObject(GameObject targetObject);

        public event CollisionWithObject Collision;
        public event System.Action HarpoonReset;

        [SerializeField]
        AudioSource _audioSource;

        float _maxDistance = 10f;

        Transform _startTransform;
        SpriteRenderer _spriteRenderer;

        float _speed = 0.1f;

        [SerializeField]
        LineRenderer _line;
        [SerializeField] 
        Transform _harpoonSource;
        [SerializeField] 
        Transform _playerTransform;

        bool _inShot;

        /// <summary>
        /// Must run before Shot or any collision, since both use the start transform and sprite set
        /// here; it also sizes the line to two points.
        /// </summary>
        public void Init(Transform startTransform, SpriteRenderer spriteRenderer, float maxDistance, float speed)
        {
            _startTransform = startTransform;
            _spriteRenderer = spriteRenderer;
            _maxDistance = maxDistance;
            _speed = speed;

            _line.positionCount = 2;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Any contact ends the flight, whether or not the harpoon sticks.
            _inShot = false;

            if (collision.collider.tag == "InteractiveObject")
            {
                Collision?.Invoke(collision.gameObject);
                return;
            }

            _spriteRenderer.enabled = false;
            gameObject.transform.position = _startTransform.position;
            HarpoonReset?.Invoke();
        }

        private void FixedUpdate()
        {
            if (_inShot)
            {
                DrawLine();
                // Translate works in local space, so the harpoon moves along the heading set by
                // ShotDirection; at speed 2 and maximum distance 15 it resets after the eighth
                // step, at 16 units.
                this.gameObject.transform.Translate(Vector3.up * _speed);

                if ((transform.position - _startTransform.position).magnitude > _maxDistance)
                {
                    _inShot = false;
                    _spriteRenderer.enabled = false;
                    gameObject.transform.position = _startTransform.position;

                    HarpoonReset?.Invoke();
                }
            }
        }
        public void DrawLine()
        {
            Debug.Log("Draw");
            _line.SetPosition(0, _playerTransform.position);
            _line.SetPosition(1, _harpoonSource.position);
        }
        public void DontDrawLine()
        {
            // Putting both ends at the player collapses the rope to nothing.
            _line.SetPosition(0, _playerTransform.position);
            _line.SetPosition(1, _playerTransform.position);
        }
        public void Shot()
        {
            _inShot = true;
            _audioSource.Play();
            ShotDirection();
            
        }
        private void ShotDirection()
        {
            Vector2 mouse = Mouse.current.position.ReadValue();
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mouse);
            Vector2 mousePosition = new Vector2(worldPosition.x, worldPosition.y);

            Vector3 direction = (mousePosition - new Vector2(transform.position.x, transform.position.y)).normalized;

            // Vector2.Angle is unsigned, so the sign comes from x: aiming right, direction (1,0),
            // gives 90, which is negated to -90 and turns local up clockwise to point right.
            float angle = Vector2.Angle(direction, Vector2.up);
            angle = direction.x < 0 ? angle : -angle;

            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }
}
