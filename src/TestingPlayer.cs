/*
 * A test player that, once the harpoon reports its transform, moves straight toward it by
 * _attractSpeed units each physics step and stops on any collision.
 */
using GameInputActions;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class TestingPlayer : MonoBehaviour
{
    [SerializeField]
    private float _attractSpeed = 1f;

    [SerializeField]
    TestingHarpoon _harpoon;

    bool _isAttract;

    Transform _targetTransform;

    private void OnEnable()
    {
        _harpoon.PositionObserver += Attract;
    }

    private void OnDisable()
    {
        _harpoon.PositionObserver -= Attract;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        _isAttract = false;
    }


    private void FixedUpdate()
    {
        if (_isAttract)
        {
            Move();
        }
    }

    private void Move()
    {
        // Follows the live transform, so the target position is read again every step.
        transform.position += (_targetTransform.position - transform.position).normalized * _attractSpeed;       
    }

    private void Attract(Transform targetTransform)
    {
        _isAttract = true;

        _targetTransform = targetTransform;
    }
}
