/*
 * Creates, moves and removes scene units through two PoolManager spawn pools, Units and Coins,
 * which are looked up in Start. CreateUnit sends the name UnitCoin to the coin pool and every
 * other name to the unit pool, then hands the args string to the unit's InitArgs. OnUpdate runs
 * while GameRule has movement on. It shifts every coin, and each unit marked local, by
 * GameController.gWorldTranslate.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class SceneBuild : MonoBehaviour
{
    private SpawnPool objectPool;
    private SpawnPool coinPool;

    private Transform coinPoolTrans;

    #region singleton

    public static SceneBuild Instance { get; set; }

    #endregion singleton

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        objectPool = PoolManager.Pools["Units"];
        coinPool = PoolManager.Pools["Coins"];
        coinPoolTrans = coinPool.transform;
    }

    public void OnGameInit()
    {
        DestroyAllUnits();

        // Along with despawning everything, the coin pool's own transform is put back at its local
        // origin.
        coinPoolTrans.localPosition = Vector3.zero;
    }

    public void OnUpdate()
    {
        for (int i = 0; i < objectPool.Count; ++i)
        {
            UnitBase unit = objectPool[i].GetComponent<UnitBase>();
            if (unit.isLocal)
            {
                objectPool[i].localPosition += GameController.gWorldTranslate;
            }
        }

        for (int i = 0; i < coinPool.Count; ++i)
        {
            coinPool[i].localPosition += GameController.gWorldTranslate;
        }
    }

    public GameObject CreateObject(string objPath)
    {
        Transform obj = null;
        if (objPath.Equals("UnitCoin"))
            obj = coinPool.Spawn(objPath);
        else
            obj = objectPool.Spawn(objPath);
        return obj.gameObject;
    }

    public void DestroyUnit(Transform trans)
    {
        // Removal goes by the Coin tag, while creation goes by name. A UnitCoin object therefore
        // needs that tag to return to the pool it came from.
        if (trans.CompareTag("Coin"))
        {
            coinPool.Despawn(trans);
        }
        else
        {
            objectPool.Despawn(trans);
        }
    }

    public void DestroyUnit(Transform trans, float delay)
    {
        if (trans.CompareTag("Coin"))
        {
            coinPool.Despawn(trans, delay);
        }
        else
        {
            objectPool.Despawn(trans, delay);
        }
    }

    public static UnitBase CreateUnit(string name, string args = null)
    {
        // The default unit name marks an empty slot in generator data, so no object is spawned and
        // the caller gets null.
        if (name.Equals(UnitBase.gDefaultUnitName))
        {
            return null;
        }
        SceneBuild sb = SceneBuild.Instance;
        if (sb == null)
        {
            return null;
        }

        GameObject obj = sb.CreateObject(name);
        UnitBase unit = obj.GetComponent<UnitBase>();
        unit.InitArgs(args);

        return unit;
    }

    public List<UnitBase> GetCurrentUnits()
    {
        // Only the unit pool is listed, so coins are left out.
        List<UnitBase> units = new List<UnitBase>(objectPool.Count);
        for (int i = 0; i < objectPool.Count; ++i)
        {
            Transform obj = objectPool[i];
            units.Add(obj.GetComponent<UnitBase>());
        }
        return units;
    }

    public void DestroyAllUnits()
    {
        objectPool.DespawnAll();
        coinPool.DespawnAll();
    }
}
