/*
 * Wraps the gift box's Animator. Running state and direction go into the IsRunning bool and the
 * Blend float, while the Hit trigger, IsStunning bool and HP integer are passed straight through.
 */
using UnityEngine;

public class GiftBox : MonoBehaviour
{
    public Animator m_Animator;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartRun(int direction)
    {
        m_Animator.SetBool("IsRunning", true);
        m_Animator.SetFloat("Blend", direction);
    }

    public void StopRun()
    {
        m_Animator.SetBool("IsRunning", false);
    }

    /// <summary>
    /// Changes Blend only, leaving IsRunning as it is.
    /// </summary>
    public void SetDirection(int direction)
    {
        m_Animator.SetFloat("Blend", direction);
    }

    public void Hit()
    {
        m_Animator.SetTrigger("Hit");
    }

    public void SetStun(bool value)
    {
        m_Animator.SetBool("IsStunning", value);
    }

    public void SetHP(int value)
    {
        m_Animator.SetInteger("HP", value);
    }
}
