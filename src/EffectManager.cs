/*
 * Spawns visual effects by id. PlayEffect looks up the TEffect record, instantiates its prefab at
 * a position, optionally under a parent, scales it and schedules destruction for non-looping
 * effects. EffectIdConst names ids that callers pass in.
 */
using Com.Data;
using UnityEngine;

public class EffectIdConst
{
    /// <summary>
    /// 撞墙1
    /// </summary>
    public const int HitWall = 271014;
    /// <summary>
    /// 炮弹击中主角
    /// </summary>
    public const int BulletHitPlayer = 271005;
    /// <summary>
    /// 炮弹击中敌人
    /// </summary>
    public const int BulletHitOther = 271010;
    /// <summary>
    /// 炸弹击中食物
    /// </summary>
    public const int BombHitItem = 271016;
    /// <summary>
    /// 炸弹击中主角
    /// </summary>
    public const int BombHitPlayer = 271017;
}

public class EffectManager
{
    private static volatile EffectManager instance = null;

    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public static EffectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EffectManager();
            }
            return instance;
        }
    }

    public EffectManager()
    {

    }

    public GameObject PlayEffect(int effectId,Vector3 pos,Transform parent = null)
    {
        // Unknown ids are logged and give null, so callers must check the result.
        if (!TData<TEffect>.Contains(effectId))
        {
            OutLog.Error(null,"not exist effect id = " + effectId);
            return null;
        }
        var data = TData<TEffect>.GetData(effectId);
        var go = ResManager.Instance.LoadEffect(data.url) as GameObject;

        var effect = GameObject.Instantiate(go) as GameObject;
        effect.SetActive(true);
        if (parent == null)
        {
            effect.transform.position = pos;
        }
        else
        {
            // With a parent, the effect takes the parent's layer and pos is read as a local
            // position.
            NGUITools.SetLayer(effect, parent.gameObject.layer);
            effect.transform.parent = parent;
            effect.transform.localPosition = pos;
        }

        effect.transform.localScale = new Vector3(data.scale, data.scale, data.scale);

        if (!data.isLoop)
        {
            // Destroyed shortly after its configured time; for example, time 2 gives 2.1 seconds.
            // Looping effects stay until something else destroys them.
            GameObject.Destroy(effect, data.time + 0.1f);
        }

        return effect;
    }

}
