/*
 * Measures the frame rate over fixed time windows and, once the hero is loaded, sends one
 * analytics event with match state, device and hardware details when the measured rate stays below
 * 25 fps for long enough. Update averages frames per window, counts frames spent under that
 * threshold, and lets a short run of good frames reset the count.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformanceManager : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of each averaging window.
	/// </summary>
	public float m_refreshTime = 1.0f;
	private bool REPORT_FRAME_DROP = true;
	private int WAIT_FOR_FRAMES = 60;
	
	private long initTime;
	void Start()
	{
		// Milliseconds since the Unix epoch in UTC; the start time used later for SecondsInBattle.
		long millis = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
		initTime = millis;
	}

	int m_frameCounter = 0;
	float m_timeCounter = 0.0f;
	float m_lastFramerate = 0.0f;

	int lagFrameCount;
	int unLagFrameCount;

	void Update()
	{
		// The frame that closes a window is neither timed nor counted.
		if (m_timeCounter < m_refreshTime)
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}
		else
		{
			// Example: 55 frames adding up to 1.02 s gives about 53.9 fps. Until the first window
			// closes the value stays 0, which the check below treats as no data.
			m_lastFramerate = (m_frameCounter / m_timeCounter);
			m_frameCounter = 0;
			m_timeCounter = 0.0f;
		}

		if (m_lastFramerate < 25f && m_lastFramerate > 0 && GameManager.Instance.HeroLoaded)
		{
			// Caps the count at WAIT_FOR_FRAMES + 1, which is 61.
			if (lagFrameCount <= WAIT_FOR_FRAMES)
				lagFrameCount++;

			unLagFrameCount = 0;

			// The rate is only remeasured once per window, so every frame of a slow window adds to
			// the count. A report needs 60 such frames, or more than 20 when the rate is below 15
			// fps.
			if ((REPORT_FRAME_DROP && (lagFrameCount >= WAIT_FOR_FRAMES)) || (REPORT_FRAME_DROP && lagFrameCount > 20 && m_lastFramerate < 15))
			{

				long millis = (long)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
				// SecondsInBattle uses integer division, so 61,999 ms is reported as 61.
				Dictionary<string, object> eventParameters = new Dictionary<string, object>()
				{
					{"FPS",m_lastFramerate},
					{"SecondsInBattle",(millis - initTime)/1000},
					{"NPCs", AIManager.Instance.NPCList.Count},
					{"BlueScore",GameManager.Instance.blueTeamScore},
					{"RedScore",GameManager.Instance.redTeamScore},
					{"PlayersInRoom",PhotonNetwork.playerList.Length},
					{"ProcessorType",SystemInfo.processorType},
					{"ProcessorCount",SystemInfo.processorCount},
					{"ProcessorFrequency",SystemInfo.processorFrequency},
					{"GPUType",SystemInfo.graphicsDeviceType},
					{"GPUName",SystemInfo.graphicsDeviceName},
					{"GPUVendor",SystemInfo.graphicsDeviceVendor},
					{"GPUVersion",SystemInfo.graphicsDeviceVersion},
					{"GPUMemory",SystemInfo.graphicsMemorySize},
					{"MaxTextureSize",SystemInfo.maxTextureSize},
					{"OS",SystemInfo.operatingSystem},
					{"SupportedRenderTargetCount",SystemInfo.supportedRenderTargetCount},
					{"SupportsComputeShaders",SystemInfo.supportsComputeShaders},
					{"SupportsImageEffects",SystemInfo.supportsImageEffects},
					{"SupportsInstancing",SystemInfo.supportsInstancing},
					{"SupportsRawShadowDepthSampling",SystemInfo.supportsRawShadowDepthSampling},
					{"SupportsRenderTextures",SystemInfo.supportsRenderTextures},
					{"SupportsShadows",SystemInfo.supportsShadows},
					{"SupportsSparseTextures",SystemInfo.supportsSparseTextures},
					{"SupportsStencil",SystemInfo.supportsStencil},
					{"SystemMemorySize",SystemInfo.systemMemorySize},
					{"DeviceModel",SystemInfo.deviceModel},
					{"DeviceName",SystemInfo.deviceName},
					{"DeviceType",SystemInfo.deviceType},
					{"DeviceUUID",SystemInfo.deviceUniqueIdentifier},
					{"Position","x:"+Hero.LocalHero.transform.position.x.ToString()+", y:"+Hero.LocalHero.transform.position.y.ToString()+", z:"+Hero.LocalHero.transform.position.z.ToString()},
				};
				Mixpanel.SendEvent("FrameDropEvent", eventParameters);

				// Clearing REPORT_FRAME_DROP stops all further reports and all counting for the rest
				// of this component's life.
				REPORT_FRAME_DROP = false;
				lagFrameCount = 0;
			}
		}
		else if(REPORT_FRAME_DROP)
		{
			// The seventh consecutive good frame resets a count above 10. A count of 10 or less is
			// kept. unLagFrameCount is not cleared here, so every later good frame repeats this
			// check.
			if (unLagFrameCount > 5)
			{
				if (lagFrameCount > 10)
					lagFrameCount = 0;
			}
			else
				unLagFrameCount++;
		}
	}
}
