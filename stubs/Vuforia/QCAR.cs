// Stand-in for Vuforia's (QCAR) QCARBehaviour and QCARUnity (AR SDK, not available here): the AR camera
// component starts the device camera when enabled and stops it when disabled; the viewport is the camera frame
// scaled to fill the screen, centred; the GL projection follows the camera's field of view and frame aspect and
// is zero while the camera is stopped.
using UnityEngine;

public class QCARBehaviour : MonoBehaviour
{
	void OnEnable() { CameraDevice.Instance.Start(); }
	void OnDisable() { CameraDevice.Instance.Stop(); }

	public Rect GetViewportRectangle()
	{
		var cam = CameraDevice.Instance;
		bool portrait = cam.Portrait(Screen.orientation);
		float w = portrait ? cam.VideoHeight : cam.VideoWidth, h = portrait ? cam.VideoWidth : cam.VideoHeight;
		float scale = Mathf.Max(Screen.width / w, Screen.height / h);
		return new Rect((Screen.width - w * scale) / 2f, (Screen.height - h * scale) / 2f, w * scale, h * scale);
	}
}

public static class QCARUnity
{
	public static Matrix4x4 GetProjectionGL(float nearPlane, float farPlane, ScreenOrientation screenOrientation)
	{
		var cam = CameraDevice.Instance;
		if (!cam.IsRunning) return Matrix4x4.zero;
		float aspect = cam.Portrait(screenOrientation) ? (float)cam.VideoHeight / cam.VideoWidth : (float)cam.VideoWidth / cam.VideoHeight;
		float f = (float)(1.0 / System.Math.Tan(cam.FieldOfView * System.Math.PI / 360.0));
		return new Matrix4x4
		{
			m00 = f / aspect, m11 = f,
			m22 = -(farPlane + nearPlane) / (farPlane - nearPlane), m23 = -2f * farPlane * nearPlane / (farPlane - nearPlane),
			m32 = -1f
		};
	}
}
