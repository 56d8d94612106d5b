/*
 * Shows particle effects on its own camera, placed over UI slots that belong to World.cameraUI2.
 * Each effect id gets one instance, built from TEffect data on first use and then moved and
 * reactivated on later calls. HideEffect deactivates an instance without destroying it.
 */
using UnityEngine;
using System.Collections.Generic;
using Com.Data;

public class UIModel : MonoBehaviour
{
    public static UIModel Instance;

    public Camera RelatedCamera;
    public Camera ViewCamera;
    private UIViewport viewport;

    private Dictionary<int, GameObject> effectDic = new Dictionary<int, GameObject>();

    void Awake()
    {
        Instance = this;
        ViewCamera = this.transform.gameObject.GetComponent<Camera>();
        RelatedCamera = World.cameraUI2;
    }

    /// <summary>
    /// 显示按钮粒子
    /// </summary>
    public void ShowEffect(int effectId, Transform slotUI2)
    {
        // World to screen with the slot's camera, then screen to world with this camera, so the
        // effect lands over the slot.
        Vector3 screenPos = RelatedCamera.WorldToScreenPoint(slotUI2.transform.position);
        Vector3 viewpos = ViewCamera.ScreenToWorldPoint(screenPos);
        if (effectDic.ContainsKey(effectId))
        {
            effectDic[effectId].SetActive(true);
            effectDic[effectId].transform.position = viewpos;
        }
        else
        {
            GameObject go = CreateUIEffect(effectId, viewpos);
            // A failed create is not cached, so the next call tries again.
            if (go != null)
            {
                effectDic[effectId] = go;
            }
        }
        
    }

    /// <summary>
    /// 隐藏粒子
    /// </summary>
    public void HideEffect(int effectId)
    {
        // Unknown ids are ignored.
        if (effectDic.ContainsKey(effectId))
        {
            effectDic[effectId].SetActive(false);
        }
    }

	//创建UI的粒子
	GameObject CreateUIEffect(int effectId, Vector3 pos)
	{
        // Unknown ids log an error and return null.
        if (!TData<TEffect>.Contains(effectId))
        {
            OutLog.Error(null, "not exist effect id = " + effectId);
            return null;
        }
        var effectParam = TData<TEffect>.GetData(effectId);
        GameObject prefab = ResManager.Instance.LoadEffect(effectParam.url) as GameObject;
        
        GameObject effect = GameObject.Instantiate(prefab) as GameObject;
        effect.SetActive(true);
        effect.transform.parent = this.transform;
        // Puts the effect and its children on the UIModel layer and applies the table's uniform
        // scale.
        NGUITools.SetLayer(effect, LayerMask.NameToLayer("UIModel"));
		effect.transform.localScale = new Vector3(effectParam.scale,
            effectParam.scale, effectParam.scale);
		effect.transform.position = pos;

        return effect;
    }    
}
