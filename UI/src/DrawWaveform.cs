/*
 * Renders audio samples as a bar graph into a Texture2D created in Awake. While the microphone
 * controller reports that it is recording, a coroutine redraws the AudioSource clip every 0.15
 * seconds. Bars inside the selected clip's begin and end times get the waveform colour, and the
 * others get the outside colour. ResetWaveformToTexture draws zero-valued samples, which leaves
 * only a thin middle line. The static DrawToTexture does the work: it reduces the samples to one
 * peak magnitude per bar, fills a pixel array with bars mirrored about the middle row, and uploads
 * that array to the texture.
 */
using System.Collections;
using System.Linq;
using Extensions;
using UnityEngine;
using UI;

/*The common method to display wave forms is to write the part of the waveform to the texture and display it using GUITexture. 
 Assign a GUITexture to a script then assign an AudioSource to it and start.*/
[RequireComponent(typeof(GUITexture))]
public class DrawWaveform : MonoBehaviour
{
    /// <summary>
    /// Each bar is 2 px wide and followed by a 1 px gap, so a bar takes 3 px; the 350 px texture
    /// therefore holds 350 / 3 = 116 bars.
    /// </summary>
    public const int barSpaceInPixels = 1;
    public const int barWidthInPixels = 2;

    private const int barMinimumHeightAroundMiddleInPixels = 1;
    /// <summary>
    /// Subtracted from the texture height when a peak is scaled to pixels, so a full-scale peak of
    /// 1 stops short of the top and bottom rows.
    /// </summary>
    private const int barVerticalSpaceFromTextureEdgeInPixels = 2;
    
    public const int textureWidthInPixels = 350;
    public const int textureHeightInPixels = 154;

    public Texture2D Texture;

    public AudioSource AudioSource;

    private const float waveformUpdateInterval = 0.15f;



    void Awake()
    {
        // The texture has no mipmap chain and is created as linear; it is drawn to immediately so
        // that it never shows uninitialised pixels.
        Texture = new Texture2D(textureWidthInPixels, textureHeightInPixels, TextureFormatHelper.GetTextureFormat(), false, true);
        ResetWaveformToTexture();
    }

	public void StartRecordingRendering()
	{
        StartCoroutine(UpdateWaveForm());
	}

	IEnumerator UpdateWaveForm()
	{
        // The loop ends as soon as recording stops, so the last drawing stays on the texture.
        while (MicrophoneController.Instance.IsRecording)
        {
            DrawWaveformToTexture(MicrophoneController.Instance.selectedUserSoundClip.beginTime,
                                  MicrophoneController.Instance.selectedUserSoundClip.endTime);
            yield return new WaitForSeconds(waveformUpdateInterval);
        }

	}

    public void ResetWaveformToTexture()
    {
        // A zero array as wide as the texture gives every bar a peak of 0, drawn as the middle row
        // only.
        DrawToTexture(new float[Mathf.RoundToInt(DrawWaveform.textureWidthInPixels)], Texture, MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime,
                      MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime, MicrophoneController.Instance.MicrophoneModel.UserRecordingLength,
                      Consts.WaveformBackgroundColor, Consts.BlueColor, false);
    }

    public void DrawWaveformToTexture(float beginTime, float endTime)
    {
        if(AudioSource && AudioSource.clip)
        {
            // One float per sample, for example 44100 Hz × 2 s = 88200 entries; GetData is skipped
            // for an empty clip.
            var recordedSamples = new float[Mathf.RoundToInt(AudioSource.clip.frequency * AudioSource.clip.length)];

            if (recordedSamples.Any())
            {
                AudioSource.clip.GetData(recordedSamples, 0);
            }

            DrawToTexture(recordedSamples, Texture, beginTime,
                          endTime, MicrophoneController.Instance.MicrophoneModel.UserRecordingLength,
                          Consts.WaveformBackgroundColor, Consts.BlueColor);
        }
    }

    public static void DrawToTexture(float[] recordedSamples, Texture2D texture, float clipBeginTime,
                                     float clipEndTime, float clipLength, 
                                     Color background, Color waveFormColor,
                                     bool preview = false )
    {
        int textureWidth = texture.width;
        int textureHeight = texture.height;

        // The number of bars the texture width can hold, for example 350 / 3 = 116.
        int samplesAmount = (textureWidth / (barSpaceInPixels + barWidthInPixels));

        float[] peaks = new float[samplesAmount];

        // Integer division: 88200 samples over 116 bars gives 760. When there are fewer samples
        // than bars it is 0, and each bar then takes one sample.
        int amountOfSamplesPerPeak = recordedSamples.Length / peaks.Length;
        int currentSampleIndex = 0;

        int indexOfPeakToGetClosestMostSamples = 0;

        //this loop is for preparing amountOfSamplesPerPeak for drawing on clip.
        for (int i = 0; i < recordedSamples.Length; i++)
        {
            //each data point will be mediated into a certain amount of datas from the sample.
            //This peak variable is that of a certain amount of data points.
            //Each data point that was sampled is assigned to the maximum peak.
            //Each data is ranged -1 to 1.
            peaks[indexOfPeakToGetClosestMostSamples] = Mathf.Max(peaks[indexOfPeakToGetClosestMostSamples],
                                                                  Mathf.Abs(recordedSamples[i]));
            // Magnitudes are never negative, so the clamp only caps a sample above 1, which keeps
            // the bar inside the texture.
            peaks[indexOfPeakToGetClosestMostSamples] = 
                Mathf.Clamp(peaks[indexOfPeakToGetClosestMostSamples],-1,1);

            currentSampleIndex++;
            // A bar moves on only after the counter exceeds amountOfSamplesPerPeak, so each bar
            // takes amountOfSamplesPerPeak + 1 samples. With 761 samples per bar, 88200 samples
            // fill about 115.9 bars, so the index never passes the last bar.
            if(currentSampleIndex > amountOfSamplesPerPeak)
            {
                currentSampleIndex = 0;
                indexOfPeakToGetClosestMostSamples++;
            }
        }

        // Times map linearly onto x: a 10 s length with a 2 s begin time gives x = 2 / 10 × 350 =
        // 70.
        int clipBeginX = Mathf.RoundToInt(clipBeginTime / clipLength * textureWidth);
        int clipEndX = Mathf.RoundToInt(clipEndTime / clipLength * textureWidth);

        Color outsideClipColor = Consts.WaveformOutsideColor;

        // Row-major layout with index x + y × width, the order that SetPixels reads, starting from
        // the bottom row.
        Color[] waveformArrayOfPixelColorForTexture = new Color[textureWidth * textureHeight];

        for (int i = 0; i < waveformArrayOfPixelColorForTexture.Length; i++)
        {
            waveformArrayOfPixelColorForTexture[i] = background;
        }

        for (int indexOfPeak = 0; indexOfPeak < peaks.Length; indexOfPeak++)
        {
            for (int currentBarWidthPixel = 0; currentBarWidthPixel < barWidthInPixels; currentBarWidthPixel++)
            {
                int x = indexOfPeak * (barSpaceInPixels + barWidthInPixels) + currentBarWidthPixel;

                // The middle row is 154 / 2 = 77; both halves of a bar grow out from it.
                int oldY = (int) ((textureHeight) / 2f);
                // Upper half: a peak p reaches row (152 × (p + 1)) / 2, so p = 0.5 paints rows 77
                // to 113. The Max makes rows stop at least one past the middle.
                int currentPixelPeak = Mathf.Max(oldY + 1, (int)(((textureHeight - barVerticalSpaceFromTextureEdgeInPixels) * (peaks[indexOfPeak] + 1)) / 2));
                if (currentPixelPeak>oldY)
                {
                    for (int y = oldY; y < currentPixelPeak; y++)
                    {
                        // The comparisons are strict, so the columns exactly at clipBeginX and
                        // clipEndX get the outside colour.
                        waveformArrayOfPixelColorForTexture[x + y * textureWidth] = x > clipBeginX && x < clipEndX ? waveFormColor : outsideClipColor;
                    }
                }

                // Lower half, mirrored: p = 0.5 gives (152 × 0.5) / 2 = 38, so rows 77 down to 39
                // are painted. A zero peak paints only row 77, which the upper half has already
                // painted.
                currentPixelPeak = Mathf.Min(oldY - 1, (int)(((textureHeight - barVerticalSpaceFromTextureEdgeInPixels) * (-peaks[indexOfPeak] + 1)) / 2));
                if (currentPixelPeak<oldY)
                {
                    for (int y = oldY; y > currentPixelPeak; y--)
                    {
                        waveformArrayOfPixelColorForTexture[x + y * textureWidth] = x > clipBeginX && x < clipEndX ? waveFormColor : outsideClipColor;
                    }
                }
            }
        }
        
        // Apply uploads the pixel changes; without it the texture would not show the new bars.
        texture.SetPixels(waveformArrayOfPixelColorForTexture);
        texture.Apply();
    }
}
