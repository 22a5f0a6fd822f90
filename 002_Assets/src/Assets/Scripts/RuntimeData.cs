/*
 * Holds the state of one run: score, distance, coins, bonus-coin progress, the current skill-tag
 * streak, per-run task counters, dash and revive flags, and a rank cursor. Score and coin bonuses
 * come from the selected role and pet, summed per addition id in InitAdditionData and applied when
 * score and coinCount are read. The same table scales item and skill durations. Clear resets
 * everything for a new run and reads GameData.gameConfig, GameMain.role, GameMain.pet and
 * GameMain.rank, so those must be ready first.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuntimeData
{
    public class RankData
    {
        public string name;
        public int score;
        public string id;
    }

    /// <summary>
    /// Sums of role and pet bonuses keyed by addition id; an id that is absent counts as 0 in
    /// AdditionValue.
    /// </summary>
    private Dictionary<int, float> addition = new Dictionary<int, float>();

    private float _scoreAddition;
    private float _coinAddition;

    public bool isBestScore = false;

    private float _distance;
    private int _distanceScore;
    private int _performanceScore;
    private int _coinCount;

    /// <summary>
    /// Index into gameConfig.bonusCoinNeedList; it is -1 only between ResetCoin setting it and
    /// MoveNextBonusNeed advancing it.
    /// </summary>
    private int _bonusCoinNeedID;
    private int _bonusCoinNeed = 300;
    private int _bonusCoinCount;

    private int _skillTagCount;

    /// <summary>
    /// Set whenever the tag or its count changes so a reader knows to refresh; nothing in this
    /// class sets it back to false.
    /// </summary>
    public bool skillTagDirty = true;

    private string _skillTag = string.Empty;

    public int birdKill;
    public int monkyKill;
    public int bombKill;
    public int flowerPotKill;
    public int balconyKill;
    public int fallingKill;
    public int ironGet;
    public int magnetGet;
    public int shellGet;
    public bool dash1Use;
    public bool dash2Use;
    public bool reviveUse;
    public bool deathDashUse;
    public int finalReviveUse;
    private int nowReviveCost;
    public int videoFreeReviveUse;
    public int phoenixSkillCount;
    public int gorillaSkillCount;
    public int rocketSkillCount;

    private List<RankData> rankList = new List<RankData>();
    /// <summary>
    /// Cursor for MoveNextRankData; -1 means no entry has been returned yet.
    /// </summary>
    private int nowRankDataID = -1;
    public float dashDistance = 1000.0f;
    public bool isReviveDash;
    public bool isDieAfterDash;

    public void ClearAdditionData()
    {
        addition.Clear();

        _scoreAddition = 0;
        _coinAddition = 0;
    }

    /// <summary>
    /// The role's score and coin bonuses go in first, then each pet entry is added on top, so a pet
    /// score bonus of 5 over a role bonus of 10 gives 15. selectedRoleData is dereferenced and must
    /// not be null; a null pet is skipped.
    /// </summary>
    public void InitAdditionData()
    {
        ClearAdditionData();

        GameRole.Data roleData = GameMain.role.selectedRoleData;
        GamePet.Data petData = GameMain.pet.selectedPetData;

        UpdateAdditionData((int)GameConfig_Addition.AdditionIDType.ScoreAddition, roleData.scoreAddition);
        UpdateAdditionData((int)GameConfig_Addition.AdditionIDType.CoinAddition, roleData.coinAddition);

        if (null != petData)
        {
            for (int i = 0; i < petData.addition.Count; i++)
            {
                UpdateAdditionData(petData.addition[i].Key, petData.addition[i].Value);
            }
        }

        // Cached so the score and coinCount getters need no dictionary lookup.
        _scoreAddition = 0;
        int scorekey = (int)GameConfig_Addition.AdditionIDType.ScoreAddition;
        addition.TryGetValue(scorekey, out _scoreAddition);
        _coinAddition = 0;
        int coinKey = (int)GameConfig_Addition.AdditionIDType.CoinAddition;
        addition.TryGetValue(coinKey, out _coinAddition);
    }

    private void UpdateAdditionData(int id,float val)
    {
        if (addition.ContainsKey(id))
        {
            addition[id] += val;
        }
        else
        {
            addition[id] = val;
        }
    }

    public float scoreAddition { get { return _scoreAddition; } }
    public float coinAddition { get { return _coinAddition; } }

    /// <summary>
    /// Applies the percent bonus, then adds the flat seconds bonus: a value of 10 with 20 percent
    /// and 2 seconds gives 10 * 1.2 + 2 = 14.
    /// </summary>
    private float AdditionValue(int percentAdditionID,int secondsAdditionID,float value)
    {
        float percentAddition = 0.0f;
        addition.TryGetValue(percentAdditionID, out percentAddition);

        float secondsAddition = 0.0f;
        addition.TryGetValue(secondsAdditionID, out secondsAddition);

        return value * (1.0f + percentAddition / 100.0f) + secondsAddition;
    }

    public float MagnetWithAddition(float value)
    {
        int percentAdditionID = (int)GameConfig_Addition.AdditionIDType.MagnetTimePercentAddition;
        int secondsAdditionID = (int)GameConfig_Addition.AdditionIDType.MagnetTimeSecondsAddition;
        return AdditionValue(percentAdditionID, secondsAdditionID, value);
    }

    public float IronWithAddition(float value)
    {
        int percentAdditionID = (int)GameConfig_Addition.AdditionIDType.IronTimePercentAddition;
        int secondsAdditionID = (int)GameConfig_Addition.AdditionIDType.IronTimeSecondsAddition;
        return AdditionValue(percentAdditionID, secondsAdditionID, value);

    }

    public float PhoenixSkillWithAddition(float value)
    {
        int percentAdditionID = (int)GameConfig_Addition.AdditionIDType.PhoenixSkillTimePercentAddition;
        int secondsAdditionID = (int)GameConfig_Addition.AdditionIDType.PhoenixSkillTimeSecondsAddition;
        return AdditionValue(percentAdditionID, secondsAdditionID, value);
    }

    public float GorillaSkillWithAddition(float value)
    {
        int percentAdditionID = (int)GameConfig_Addition.AdditionIDType.GorillaSkillTimePercentAddition;
        int secondsAdditionID = (int)GameConfig_Addition.AdditionIDType.GorillaSkillTimeSecondsAddition;
        return AdditionValue(percentAdditionID, secondsAdditionID, value);
    }

    public float RocketSkillWithAddition(float value)
    {
        int percentAdditionID = (int)GameConfig_Addition.AdditionIDType.RocketSkillTimePercentAddition;
        int secondsAdditionID = (int)GameConfig_Addition.AdditionIDType.RocketSkillTimeSecondsAddition;
        return AdditionValue(percentAdditionID, secondsAdditionID, value);
    }

    public float distance { get { return _distance; } }
    public int distanceScore { get { return _distanceScore; } }
    public int performanceScore { get { return _performanceScore; } }
    /// <summary>
    /// The bonus applies to the sum of both parts at read time: 500 performance plus 250 distance
    /// with a 10 percent bonus gives 825.
    /// </summary>
    public int score { get { return Mathf.RoundToInt((_performanceScore + _distanceScore) * (1 + scoreAddition / 100.0f)); } }
    /// <summary>
    /// Raw coins are kept unscaled; 37 coins with a 50 percent bonus read as
    /// Mathf.RoundToInt(55.5), which is 56.
    /// </summary>
    public int coinCount { get { return Mathf.RoundToInt(_coinCount * (1 + coinAddition / 100.0f)); } }

    public void AddCoin()
    {
        _coinCount++;
    }

    public int bonusCoinNeed { get { return _bonusCoinNeed; } }
    public int bonusCoinCount { get { return _bonusCoinCount; } }

    public void BonusAddCoin()
    {
        _bonusCoinCount++;
    }

    public void ClearBonusCoin()
    {
        _bonusCoinCount = 0;
    }

    public void ResetCoin()
    {
        _coinCount = 0;
        _bonusCoinCount = 0;

        // Setting the index to -1 makes the following MoveNextBonusNeed land on the first entry of
        // the bonus list.
        _bonusCoinNeedID = -1;
        _bonusCoinNeed = 300;
        MoveNextBonusNeed();
    }

    /// <summary>
    /// Advances to the next threshold and stays on the last entry once the list is used up; the
    /// list must hold at least one entry, or the clamped index becomes -1.
    /// </summary>
    public void MoveNextBonusNeed()
    {
        List<int> bonuses = GameData.gameConfig.bonusCoinNeedList;
        
        _bonusCoinNeedID++;
        _bonusCoinNeedID = Mathf.Clamp(_bonusCoinNeedID, 0, bonuses.Count - 1);
        _bonusCoinNeed = bonuses[_bonusCoinNeedID];
    }

    /// <summary>
    /// Distance is recomputed from the whole elapsed run time rather than accumulated, so the
    /// caller passes the total; the int cast truncates the score toward zero.
    /// </summary>
    public void UpdateDistance(float runTimePass)
    {
        GameConfig gameConfig = GameData.gameConfig;
        _distance = runTimePass * gameConfig.timeToDistance;
        _distanceScore = (int)(_distance * gameConfig.distanceToScore);
    }

    public void UpdatePerformance(int scoreValue)
    {
        _performanceScore += scoreValue;
    }

    public void ResetScore()
    {
        _distanceScore = 0;
        _distance = 0;
        _performanceScore = 0;

        isBestScore = false;
    }

    public string skillTag { get { return _skillTag; } }
    public int skillTagCount { get { return _skillTagCount; } }

    /// <summary>
    /// Tracks a streak of identical tags: A, A, B leaves tag B with count 1; a null or empty tag
    /// changes nothing.
    /// </summary>
    public void CollectSkillTag(string tag)
    {
        if (string.IsNullOrEmpty(tag))
        {
            return;
        }
        if (tag != skillTag)
        {
            _skillTag = tag;
            _skillTagCount = 1;
        }
        else
        {
            _skillTagCount++;
        }
        skillTagDirty = true;
    }

    public void ClearSkillTag()
    {
        _skillTag = string.Empty;
        _skillTagCount = 0;
        skillTagDirty = true;
    }

    private void ResetTaskData()
    {
        birdKill = 0;
    monkyKill = 0;
    bombKill = 0;
    flowerPotKill = 0;
    balconyKill = 0;
    fallingKill = 0;
    ironGet = 0 ;
    magnetGet = 0;
    shellGet = 0;
    dash1Use = false ;
    dash2Use = false ;
    reviveUse = false ;
    deathDashUse = false;
    finalReviveUse = 0;
    videoFreeReviveUse = 0;
    phoenixSkillCount = 0 ;
    gorillaSkillCount = 0 ;
    rocketSkillCount = 0;
}

    /// <summary>
    /// The cost depends only on finalReviveUse, so a UseFinalRevive(false) call leaves the next
    /// cost unchanged.
    /// </summary>
    public int GetNowReviveCost()
    {
        GameConfig gameConfig = GameData.gameConfig;
        nowReviveCost = gameConfig.GetReviveCost(finalReviveUse);
        return nowReviveCost;
    }

    /// <summary>
    /// Returns entries one at a time from the start of the reversed list, then null on every call
    /// after the last.
    /// </summary>
    public RankData MoveNextRankData()
    {
        nowRankDataID++;
        if (nowRankDataID >= rankList.Count)
        {
            return null;
        }
        return rankList[nowRankDataID];
    }

    /// <summary>
    /// Only entries with a positive score are copied; when the rank source is empty but the player
    /// has a best score, a single local entry named "Me" is added.
    /// </summary>
    public void ResetRankData()
    {
        nowRankDataID = -1;
        rankList.Clear();

        List<GameRank.Data> ranks = GameMain.rank.RankDatas;
        for (int i = 0; i < ranks.Count; i++)
        {
            if (ranks[i].score > 0)
            {
                RankData rankData = new RankData();
                rankData.id = ranks[i].id;
                rankData.name = ranks[i].name;
                rankData.score = ranks[i].score;
                rankList.Add(rankData);
            }
        }

        if ((ranks.Count <= 0) && (GameData.playerData.bestScore > 0))
        {
            RankData rankData = new RankData();
            rankData.id = string.Empty;
            rankData.name = "Me";
            rankData.score = GameData.playerData.bestScore;
            rankList.Add(rankData);
        }
        // Reversed so MoveNextRankData walks the entries from the end of the source order.
        rankList.Reverse();
    }

    /// <summary>
    /// Sets up a revive dash over the configured distance; passing false skips the counter that
    /// GetNowReviveCost reads.
    /// </summary>
    public void UseFinalRevive(bool isCostAdd = true)
    {
        dashDistance =  GameData.gameConfig.reviveDashDistance;
        isReviveDash =true;
        isDieAfterDash = false;
        if (isCostAdd)
        {
            finalReviveUse++;
        }
    }

    /// <summary>
    /// Each known prop sets the dash distance, the revive and die-after flags, and its own used
    /// flag; an unknown prop id changes nothing.
    /// </summary>
    public void UseDashProp(int propID)
    {
        switch (propID)
        {
            case (int)GameConfig_Prop.PropType.StartDashShort:
                dashDistance = GameData.gameConfig.propStartDash1Distance;
                isReviveDash = false;
                isDieAfterDash = false;
                dash1Use = true;
                break;
            case (int)GameConfig_Prop.PropType.StartDashLong:
                dashDistance = GameData.gameConfig.propStartDash2Distance;
                isReviveDash = false;
                isDieAfterDash = false;
                dash2Use = true;
                break;
            case (int)GameConfig_Prop.PropType.DeathDash:
                dashDistance = GameData.gameConfig.propDeathDashDistance;
                isReviveDash = true;
                isDieAfterDash =true;
                deathDashUse = true;
                break;
            case (int)GameConfig_Prop.PropType.Revive:
                dashDistance = GameData.gameConfig.propReviveDashDistance;
                isReviveDash = true;
                isDieAfterDash = false;
                reviveUse = true;
                break;
        }
    }

    /// <summary>
    /// InitAdditionData clears the table again itself, and ResetCoin reads the bonus list, so the
    /// config must be loaded before this runs.
    /// </summary>
    public void Clear()
	{
        ResetScore();
        ResetCoin();
        ClearSkillTag();
        ClearAdditionData();
        InitAdditionData();

        ResetTaskData();
        ResetRankData();

    }
}
