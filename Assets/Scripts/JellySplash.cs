/*
 * Plays a jelly splash. It sets a skin on the Spine skeleton, then triggers either the explosion
 * or a fly that moves the object to a target over about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class JellySplash : MonoBehaviour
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

    public void PlayExplosion(int skin)
    {
        if (skin == 1)
        {
            GetComponent<SkeletonAnimator>().skeleton.SetSkin("Green");

        }
        else {
            GetComponent<SkeletonAnimator>().skeleton.SetSkin("Green");
        }
        m_Animator.SetTrigger("ExplosionFX");
    }

    public void PlayExplosionEffect()
    {

    }

    public IEnumerator MoveToTarget(Vector3 target, int skin)
    {
        if (skin == 1)
        {
            GetComponent<SkeletonAnimator>().skeleton.SetSkin("Green");
        }
        else {
            GetComponent<SkeletonAnimator>().skeleton.SetSkin("Green");
        }


        m_Animator.SetTrigger("Fly");
        GetComponent<MeshRenderer>().sortingOrder = 3;
        float time = 0;
        Vector3 start = transform.position;
        // Normally time grows by Time.deltaTime, so the move takes about one second, and
        // Vector3.Lerp clamps any overshoot past 1 to the target. In playtest time jumps by 1: the
        // first frame lands on the target, and the second leaves time at 2 and ends the loop.
        while (time <= 1)
        {
            if (GameManager.Instance.BoardInstance.IsPlaytest)
            {
                time += 1;
            }
            else
            {
                time += Time.deltaTime;
            }
            transform.position = Vector3.Lerp(start, target, time);
            yield return Yielders.EndOfFrame;
        }
        yield return Yielders.EndOfFrame;
    }


}
