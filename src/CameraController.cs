/*
 * Owns camera shake, zoom and vertical moves for the floor camera. originPosInFloor is the resting
 * position: Shake returns the camera to it, and MoveCoroutine sets it to the new target. Shake and
 * SetSize stop any running coroutine and snap the camera back to that position before starting, so
 * a new effect never stacks on an interrupted one. Initialize, subscribed to both game-start
 * events, resets to the position captured in Start.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public Camera cam;
	public Camera cam_Boss;

	Vector3 originPosInFloor;
	Vector3 originPos;

	public float shakeRange = 0.1f;

	void Start()
	{
		originPos = transform.position;
		originPosInFloor = originPos;

		GameManager.instance.event_GameStart += Initialize;
		GameManager.instance.event_InfinityGameStart += Initialize;
	}

	public void Initialize()
	{
		transform.position = originPos;
		originPosInFloor = originPos;
	}

	public void Shake(float range = 0.3f)
	{
		StopAllCoroutines();
		cam.transform.position = originPosInFloor;
		StartCoroutine(ShakeCoroutine(range));
	}

	System.Collections.IEnumerator ShakeCoroutine(float range, Camera camera = null)
	{
		if (camera == null)
		{
			camera = cam;
		}
		var t = 0f;

		var range2 = Mathf.Lerp(0.05f, 0.3f, (camera.orthographicSize - 5) / (30 - 4.5f));

		originPosInFloor = camera.transform.position;
		while (t < 0.5f)
		{
			if (Time.timeScale > 0f)
			{
				// Amplitude falls linearly with time; at t 0.25 it is half of range and at 0.5 it
				// reaches zero. The offset is skipped while timeScale is 0, and deltaTime is then
				// 0, so the shake waits.
				camera.transform.position = originPosInFloor + (Vector3)Random.insideUnitCircle * range * (1 - (t * 2));
			}
			t += Time.deltaTime;
			yield return null;
		}

		camera.transform.position = originPosInFloor;
	}

	public void SetSize(float size, int followerLevel)
	{
		StopAllCoroutines();
		cam.transform.position = originPosInFloor;
		StartCoroutine(OrthoSizeCoroutine(size, followerLevel));
	}
	System.Collections.IEnumerator OrthoSizeCoroutine(float size, int followerLevel)
	{
		var t = 0f;

		while (t < 1)
		{
			t += Time.deltaTime;
			// Lerping from the current size with a growing t makes the zoom converge faster than
			// linear; the final line snaps to the exact size.
			cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, size, t);

			yield return null;
		}
		cam.orthographicSize = size;
	}

	public void Move(Vector3 targetPos)
	{
		StartCoroutine(MoveCoroutine(targetPos));
	}

	System.Collections.IEnumerator MoveCoroutine(Vector3 targetPos)
	{
		var t = 0f;

		// Only the target's y is used; x is forced to 0 and z to -100. The rig transform moves,
		// not cam.transform.
		targetPos.x = 0f;
		targetPos.z = -100f;
		originPosInFloor = targetPos;

		while (t < 5)
		{
			transform.position = Vector3.Lerp(transform.position, targetPos, t / 5f);
			t += Time.deltaTime;
			yield return null;
		}
		transform.position = targetPos;
	}
}
