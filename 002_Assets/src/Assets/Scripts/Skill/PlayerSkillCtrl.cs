/*
 * Registers the skills listed in skillArray by name and runs one on request. PlaySkill activates a
 * skill and applies its lockControl and hideEffect flags. OnSkillEnd, which the skill calls when
 * done, reverses those flags, deactivates the skill and tells the player. Every loop skips entries
 * that have no skill.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerSkillData {
    public string name;
    public PlayerSkillBase skill;
}

public class PlayerSkillCtrl : MonoBehaviour {
    private GamePlayer player;

    public PlayerSkillData[] skillArray;
    private Dictionary<string, PlayerSkillBase> skillDict = new Dictionary<string,PlayerSkillBase>();

    void Start() {
        player = GamePlayer.Instance;
        for (int i = 0; i < skillArray.Length; i++) {
            PlayerSkillBase skill = skillArray[i].skill;
            if (skill == null) {
                continue;
            }
            skill.OnInit();
            skill.skillCtrl = this;

            // Dictionary.Add throws on a duplicate key, so each entry needs a distinct name.
            skillDict.Add(skillArray[i].name, skill);
        }
        // Deactivates every skill so each skill object stays inactive until PlaySkill.
        OnReset();
    }

    public void OnGameInit() {
        for (int i = 0; i < skillArray.Length; i++) {
            PlayerSkillBase skill = skillArray[i].skill;
            if (skill == null) {
                continue;
            }
            skill.OnGameInit();
        }
    }

    public void OnReset() {
        for (int i = 0; i < skillArray.Length; i++) {
            PlayerSkillBase skill = skillArray[i].skill;
            if (skill == null) {
                continue;
            }
            skill.OnReset();
        }
    }

    public void PlaySkill(string skillTag) {
        PlayerSkillBase skill = null;
        skillDict.TryGetValue(skillTag, out skill);
        if (skill == null) {
            // An unknown tag takes the null path. That path skips undoing the flags and only calls
            // player.OnSkillEnd.
            OnSkillEnd(null);
            return;
        }
        if (skill.lockControl) {
            player.LockControl();
        }
        if (skill.hideEffect) {
            player.playerEffect.Hide(true);
        }
        // hideEffect controls both the effect and buff hiding here, and restoring both in
        // OnSkillEnd.
        if (skill.hideEffect) {
            player.playerBuff.Hide(true);
        }
        skill.gameObject.SetActive(true);
        skill.SkillStart();
    }

    public void OnSkillEnd(PlayerSkillBase skill) {
        if (skill != null) {
            if (skill.lockControl) {
                player.ReleaseControl();
            }
            if (skill.hideEffect) {
                player.playerEffect.Hide(false);
            }
            if (skill.hideEffect) {
                player.playerBuff.Hide(false);
            }
            if (skill.clearUnits) {
                player.playerBuff.buffClear.KillAllUnits(1f, true);
            }
            skill.gameObject.SetActive(false);
        }
        player.OnSkillEnd();
    }
}
