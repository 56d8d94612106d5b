/*
 * Interface for a Unity UI view, exposing its GameObject, Transform, layer and two flags. Views
 * open and close with an optional duration, can register and cancel update handling, and receive
 * data-change notifications.
 */
using System;
using UnityEngine;

public delegate void LoadAssetFinish<T>(T obj) where T : UnityEngine.Object;

public interface IView
{
	GameObject gameObject { get; }

	Transform transform { get; }

	ViewLayer layerType { get; }

	bool isFullUI { get; }

	bool isCloseMainUI { get; }

	void SetActiveCallback();

	void HideCallback();

	void OpenView(float duration = 0f);

	void CloseView(float duration = 0f);

	void Update();

	void RegisterUpdateHandler();

	void CancelUpdateHandler();

	/// <summary>
	/// It has the same parameters as DataUpdateHandler, so it can be attached to that delegate.
	/// </summary>
	void DataUpdate(object sender, int code);
}
