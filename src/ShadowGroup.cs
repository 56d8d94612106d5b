using UnityEngine;
using System;

/// <summary>
/// 特效1：点击的时候，屏幕会有一个提示的效果图
/// </summary>
public class ShadowGroup : MonoBehaviour  {
	private GameObject clickEffect;
    private bool isLoadEffect = false;

	public ShadowGroup() {
	}

	// Update is called once per frame
    private void LateUpdate () {
	}

	/// <summary>
	/// 摇杆点击，会出现鼠标点击提示效果
	/// </summary>
	/// <param name="hitpos">Hitpos.</param>
	private void ClickEffect (Vector3 hitpos) {
		// Loaded only once. isLoadEffect stays true, so a destroyed instance is never loaded
		// again.
		if (clickEffect == null) {
            if (isLoadEffect == false)
            {
                isLoadEffect = true;
                GameObject go = ResManager.Instance.Load("AssetBundle/Effect/miaozhunquan_1") as GameObject;
                clickEffect = UnityEngine.Object.Instantiate(go) as GameObject;
                clickEffect.transform.position = hitpos;
                // Kept across scene loads so the same instance is reused.
                UnityEngine.Object.DontDestroyOnLoad(clickEffect);
            }
		} else {
			clickEffect.transform.position = hitpos;
		}
	}

	/// <summary>
	/// 控制是否出现鼠标点击提示效果
	/// </summary>
	/// <param name="visible">If set to <c>true</c>, the effect shows; otherwise it is hidden.</param>
	private void SetClickEffectVisible (bool visible) {
		if (clickEffect == null) {
			return;
		}
		if (visible) {
			// Calls SetActive only when the state would actually change.
			if (clickEffect.gameObject.activeInHierarchy == false) {
				clickEffect.gameObject.SetActive (true);
			}
		} else {
			if (clickEffect.gameObject.activeInHierarchy == true) {
				clickEffect.gameObject.SetActive (false);
			}
		}
	}
}
