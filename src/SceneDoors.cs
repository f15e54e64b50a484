/*
 * Plays the door sound and sets the animator's State integer to 1 to open or 2 to close.
 */
using UnityEngine;

public class SceneDoors : MonoBehaviour
{
    [SerializeField]
    Animator _animator;

    [SerializeField]
    AudioSource _audioSource;
    

    public void OpenDoors()
    {
        _audioSource.Play();
        _animator.SetInteger("State", 1);
    }

    public void CloseDoors()
    {
        _audioSource.Play();
        _animator.SetInteger("State",2);
    }
}
