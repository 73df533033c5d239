/*
 * Drives the sprite's alpha from the loudness of a thunder FMOD event. Start creates an FFT DSP
 * and tries to attach it to the event's channel group; Update retries until loaded is set, reads
 * the spectrum, averages its first WindowSize / 8 bins relative to the loudest level seen and
 * smooths that into alpha. With debugger on, a LineRenderer plots the bins.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class SpiritWoodThunderController : MonoBehaviour
{
	private SpriteRenderer sprite;
	const int WindowSize = 1024;
	const float HEIGHT = 0.06f;
	const float WIDTH = 10f;
	float peak = 1f;

	[Header("FMOD Integration")]

	public FMODUnity.StudioEventEmitter thunder;
	private float thunderIntensity;
	public float cutoffThreshold;
	public bool loaded = false;
	public bool debugger = false;

	FMOD.Studio.EventInstance musicInstance;
	FMOD.DSP fft;
	FMOD.ChannelGroup channelGroup;
	LineRenderer lineRenderer;

	public float dampenTime = 0.05f;

	// Use this for initialization
	void Start()
	{
		sprite = GetComponent<SpriteRenderer>();

		// The sprite starts fully transparent.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);

		if (debugger)
		{
			lineRenderer = gameObject.AddComponent<LineRenderer>();
			lineRenderer.positionCount = WindowSize / 8;
			lineRenderer.startWidth = 0.1f;
			lineRenderer.endWidth = 0.1f;
		}

		FMODUnity.RuntimeManager.LowlevelSystem.createDSPByType(FMOD.DSP_TYPE.FFT, out fft);
		fft.setParameterInt((int)FMOD.DSP_FFT.WINDOWTYPE, (int)FMOD.DSP_FFT_WINDOW.HANNING);
		// The FFT window is twice WindowSize, 2048 samples, though only the first 128 bins are
		// read.
		fft.setParameterInt((int)FMOD.DSP_FFT.WINDOWSIZE, WindowSize * 2);
		FMOD.ChannelGroup tempGroup;
		Debug.Log("Attempting to load thunder channel group: " + thunder.EventInstance.getChannelGroup(out tempGroup));
		tempGroup.release();
		if (thunder.EventInstance.getChannelGroup(out channelGroup) == FMOD.RESULT.OK)
		{
			Debug.Log("Channel group attached properly");
			Debug.Log("Attempting to attach DSP: " + channelGroup.addDSP((int)FMOD.CHANNELCONTROL_DSP_INDEX.HEAD, fft));
			loaded = true;
		}

		thunder.Play();
	}

	// Update is called once per frame
	void Update()
	{

		if (thunder.EventInstance.getChannelGroup(out channelGroup) == FMOD.RESULT.OK && !loaded)
		{
			Debug.Log("Channel group attached properly");
			Debug.Log("Attempting to attach DSP: " + channelGroup.addDSP((int)FMOD.CHANNELCONTROL_DSP_INDEX.HEAD, fft));
			loaded = true;
		}

		IntPtr unmanagedData;
		uint length;
		fft.getParameterData((int)FMOD.DSP_FFT.SPECTRUMDATA, out unmanagedData, out length);

		FMOD.DSP_PARAMETER_FFT fftData = (FMOD.DSP_PARAMETER_FFT)Marshal.PtrToStructure(unmanagedData, typeof(FMOD.DSP_PARAMETER_FFT));
		float[][] spectrumData = fftData.spectrum;
		float y = 0f;
		float avg = 0f;
		if (fftData.numchannels > 0)
		{
			Vector3 pos = Vector3.zero;
			if (debugger)
			{
				pos.x = -WIDTH / 2;
			}
			for (int i = 0; i < WindowSize / 8; i++)
			{
				// Each bin becomes decibels clamped to -80..0, then a height of 0..4.8 through (80
				// + dB) * 0.06; a silent bin clamps to -80 and adds nothing.
				float dB = Mathf.Log10(spectrumData[0][i]) * 20;
				dB = Mathf.Clamp(dB, -80f, 0); // Value in decibels -80 to 0
				if (debugger)
				{
					pos.x += WIDTH / (WindowSize / 8);
					pos.y = (80 + dB) * HEIGHT;
					lineRenderer.SetPosition(i, pos);
				}

				y += (80 + dB) * HEIGHT;

			}
			// Dividing by peak * 128 averages the bins relative to the loudest frame so far: an
			// average of 2.4 with peak 1 gives 2.4 and sets peak to 2.4, after which the same
			// loudness reads 1.
			y /= peak * WindowSize / 8;

			if (y > peak)
			{
				peak = y;
				if (debugger)
				{
					Debug.Log("New peak level reached: " + peak);
				}
			}
		}

		if (y > cutoffThreshold)
		{
			thunderIntensity = Mathf.SmoothDamp(thunderIntensity, y, ref avg, dampenTime);
		}
		else
		{
			// Below cutoffThreshold, intensity decays toward 0 with three times the smoothing
			// time, so fades are slower than rises.
			thunderIntensity = Mathf.SmoothDamp(thunderIntensity, 0f, ref avg, dampenTime * 3);
		}
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, thunderIntensity);

	}


}
