/*
 * A test harpoon driven by the Shot input. The first press aims from the hand toward the mouse and
 * moves the body a fixed step each physics tick until it hits something. Hitting an object tagged
 * InteractiveObject keeps that object as attached; anything else snaps the harpoon back to the
 * hand. A press while attached raises PositionObserver with the harpoon transform so a listener
 * can move toward it, and releasing while attached resets the harpoon.
 */
using GameInputActions;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class TestingHarpoon : MonoBehaviour
{
    public delegate void HarpoonPositionObserver(Transform transform);
    public event HarpoonPositionObserver PositionObserver;

    [SerializeField]
    float _speed = 0.3f;

    [SerializeField]
    LifetimeScope _container;

    [SerializeField]
    Rigidbody2D _rigidbody;
    [SerializeField] 
    Transform _hand;

    InputManager _inputManager;
    GameObject _interactionObject;


    Vector2 _direction;

    bool _inShot;
    bool _inAttract;

    private void Awake()
    {
        ResetHarpoonParameters();
        // Resolved in Awake because OnEnable, which runs right after it, subscribes to this
        // manager.
        _inputManager = _container.Container.Resolve<InputManager>();
    }

    private void OnEnable()
    {
        _inputManager.ShotPerformedAction += ShotOrAttract;
        _inputManager.ShotCanceledAction += ResetHarpoon;
    }

    private void OnDisable()
    {
        _inputManager.ShotPerformedAction -= ShotOrAttract;
        _inputManager.ShotCanceledAction -= ResetHarpoon;
    }

    

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Any contact ends both flight and attraction.
        _inAttract = false;
        

        if (collision.gameObject.tag == "InteractiveObject")
        {
            _interactionObject = collision.gameObject;
        }
        else
        {
            ResetHarpoonParameters();
        }

        _inShot = false;
    }
    private void FixedUpdate()
    {
        if (_inShot)
        {
            MoveHarpoon();
        }        
    }

    private void MoveHarpoon()
    {
        // Moves _speed units per tick, 0.3 by default, along the stored unit direction.
        _rigidbody.position += _direction * _speed;
        Debug.DrawRay(_hand.position, _direction * 100, Color.green);
    }

    private void ShotOrAttract()
    {
        if(_interactionObject == null)
        {
            ShotDirection();
        }
        else
        {
            PositionObserver?.Invoke(_rigidbody.transform);             
            _inAttract = true;
        }
    }

    private void ShotDirection()
    {
        _inShot = true;

        Vector2 mouse = UnityEngine.InputSystem.Mouse.current.position.ReadValue();
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mouse);
        Vector2 mousePosition = new Vector2(worldPosition.x, worldPosition.y);

        // Aimed from the hand rather than the harpoon, and normalized so that speed alone sets the
        // step.
        _direction = (mousePosition - new Vector2(_hand.position.x, _hand.position.y)).normalized;
    }

    private void ResetHarpoonParameters()
    {
        _interactionObject = null;

        transform.position = _hand.position;       
    }

    private void ResetHarpoon()
    {
        // Releasing does nothing while the harpoon is still flying and unattached.
        if(_interactionObject != null)
        {
            ResetHarpoonParameters();
        }
    }
}
