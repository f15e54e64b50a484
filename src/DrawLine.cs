/*
 * Keeps a two-point line stretched from the player to the harpoon, setting both ends once on wake
 * and again every physics step.
 */
using UnityEngine;

public class DrawLine : MonoBehaviour
{
    [SerializeField]
    LineRenderer _line;

    [SerializeField]
    Transform _player;
    [SerializeField] 
    Transform _harpoon;


    private void Awake()
    {
        // Set before SetPosition so that indices 0 and 1 are in range.
        _line.positionCount = 2;

        _line.SetPosition(0, _player.position);
        _line.SetPosition(1, _harpoon.position);
    }

    private void FixedUpdate()
    {
        _line.SetPosition(0, _player.position);
        _line.SetPosition(1, _harpoon.position);
    }    
}
