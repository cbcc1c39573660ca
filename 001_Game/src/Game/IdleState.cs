/*
 * Idle state that reports ActionState.Idle and, while it runs, waits a random 60–599 seconds
 * before triggering an idle reaction. When it fires, it clears the "move" bool during a fight if
 * an Animator exists; otherwise it plays a one-shot special idle. Then it re-rolls the wait.
 */
using System;
using UnityEngine;

namespace Game
{
    public class IdleState : StateAction
    {
    /// <summary>
    /// 不做任何行为，如果长時間沒事做，播放一個特殊待機動作.
    /// </summary>
     public override ActionState GetState()
     {
    return ActionState.Idle;
     }

    protected override void OnExit() { }

    public override ActionState CreateResult()
    {
    return GetState();
    }

    protected override void OnFinish()
    {
    OnExit();
    }

    protected override void OnStart()
    {
    lastIdleTime = Time.time;
    // The integer overload of Random.Range excludes the maximum, so the wait is 60 to 599 whole
    // seconds.
    idleInterval = UnityEngine.Random.Range(60, 600);
    if (this.Owner2.ModelAnimator != null)
    {
    AnimatorStateInfo asi = this.Owner2.ModelAnimator.GetCurrentAnimatorStateInfo(0);
    if (FightManager.Instance.IsFighting())
    {   //如果正在戰鬥
        this.Owner2.ModelAnimator.SetBool("move", false);
    }
    }
    else
    {
    // The looping idle plays only when ModelAnimator is null; otherwise this method just clears "move"
    // during a fight.
    this.Owner2.AnimationMgr.PlayAnimation(AnimationManager.StateType.Idle, AnimationManager.Priority.Lowest, WrapMode.Loop);
    }
    
    }

    protected override void OnUpdate()
    {
    // For example, entering at time 10 with an interval of 60 first fires on the first update
    // after time 70.
    if ((Time.time - lastIdleTime) > idleInterval)
    {
    if (this.Owner2.ModelAnimator != null)
    {
    if (FightManager.Instance.IsFighting())
    {//如果正在戰鬥
        this.Owner2.ModelAnimator.SetBool("move", false);
    }
    }
    else
    {
    // This uses Low priority, one step above the Lowest looping idle started in OnStart.
    this.Owner2.AnimationMgr.PlayAnimation(AnimationManager.StateType.SpecialIdle, AnimationManager.Priority.Low, WrapMode.Once);
    }
   
        // The timer resets on every branch, even when nothing plays.
        lastIdleTime = Time.time;
    idleInterval = UnityEngine.Random.Range(60, 600);
    }
    }

    private float lastIdleTime = 0;
    private float idleInterval = 600;
    }
}
