/*
 * Turns trigger contacts of a hit volume into attack hits. In build scenes, or in scenes flagged
 * for custom collision, each contact is passed to the script layer instead. Otherwise the first
 * fighter, the skill, the combo and the segment come from this object's name, and the struck
 * fighter comes from the touched root's name. A hit counts only when the first fighter's attack
 * state has that fighter selected as its target and the target is alive. The volume then switches
 * itself off and reports the hit with the segment's damage rate.
 */
using System;
using UnityEngine;
using Game;
public class FightCollider : MonoBehaviour {

	void Start () {
	}

	void Update () {
	}

	void OnTriggerEnter(Collider other)
	{
        // Nothing below runs while the player-name setting is off, and that includes the script
        // hand-off.
        if (!UserSettings.Instance.ShowPlayerName)
            return;

        if (!this.gameObject.activeSelf)
			return;

        //如果是建筑物的话，就不要继续检测了
        if (SceneManager.Instance.IsBuildScene() || SceneManager.Instance.bCustumColScene)
        {
            ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnTriggerEnter", typeof(GameObject), this.gameObject, typeof(GameObject), other.gameObject);
            return;
        }

        //碰撞体的名称格式为player1_skillid_段ID_座位id（攻击者ID）
        uint src = 0;
        uint dest = 0;
        int skillID = 0;
        int comboID = 0;
        int pos = 0;


        if (other.transform.root.name.Length > 0)
        {
            try
            {
                // A root named "player7" gives 7; a remainder that is not a number throws
                // FormatException, which is logged and leaves the id at 0.
                src = Convert.ToUInt32(other.transform.root.name.Replace("player", ""));
            }
            catch (FormatException fe)
            {
                Debug.Log("Parse Exception " + other.transform.root.name + "  " + fe.Message);
            }
        }

        // A name such as "12_305_1_2" gives fighter 12, skill 305, combo 1 and segment 2. With
        // fewer than four parts every value stays 0, and a part that fails to parse leaves it and
        // the parts after it at 0.
        string[] strlist = this.name.Split('_');
        if (strlist.Length >= 4)
        {
            try
            {
                dest = Convert.ToUInt32(strlist[0]);
                skillID = Convert.ToInt32(strlist[1]);
                comboID = Convert.ToInt32(strlist[2]);
                pos = Convert.ToInt32(strlist[3]);
            }
            catch (FormatException fe)
            {
                Debug.Log("Parse Exception " + this.name + "  " + fe.Message);
            }
        }

        Fighter destObj = EntityManager.Instance.FindEntity(dest) as Fighter;
        Fighter srcObj = EntityManager.Instance.FindEntity(src) as Fighter;

        DataSkill skilldata = DataSkillManager.GetInstance().GetDataBySkillID(skillID);
        // An unknown skill id has no collider data either, so the volume switches itself off
        // below.
        SkillColliderData skillcollider = skilldata != null ? SkillColliderManager.Instance.GetSkillColliderData(skilldata.ColliderID) : null;
        ColliderData coldata = null;
        
        if (null == skillcollider)
        {
            this.gameObject.SetActive(false);
            return;
        }
        
        if (destObj != null && srcObj != null && skilldata != null)
        {
            // The attack state belongs to the fighter named by this collider, and the hit is
            // dropped unless that state's selected target is the touched fighter.
            AttackAction stateAttack = destObj.Actions[ActionState.Attack] as AttackAction;
            if (null == stateAttack)
                return;
            
            if (stateAttack.SelTarget != srcObj || srcObj.IsDead())
                return;

            //如果是第0段就伤害开始
            if (pos == 0)
            {
                this.gameObject.SetActive(false);
                coldata = skillcollider.GetColliderData(pos);
            }
            else
            {
                // Segments above 0 read the entry one lower, so segment 2 uses entry 1 while
                // segments 0 and 1 both use entry 0.
                coldata = skillcollider.GetColliderData(pos - 1);
                this.gameObject.SetActive(false);
            }

            stateAttack.OnAttackHit(destObj, srcObj, skilldata, skillcollider, pos, comboID, coldata.fDamageRate);
        }
	}

	void OnTriggerExit(Collider other)
	{
		// Exits are forwarded to the script layer only between objects on the same layer in a
		// build scene; custom-collision scenes get no exit call.
		if (gameObject.layer == other.gameObject.layer)
		{
            if (SceneManager.Instance.IsBuildScene())
            {
                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnTriggerExit", typeof(GameObject), this.gameObject, typeof(GameObject), other.gameObject);
                return;
            }
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (gameObject.layer == other.gameObject.layer)
		{
		}
	}

	void OnCollisionEnter(Collision collisionInfo)
	{

	}

    void OnCollisionStay(Collision collisionInfo)
    {
        
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        
    }
   
}
