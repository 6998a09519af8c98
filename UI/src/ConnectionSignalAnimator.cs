/*
 * Fades a row of bar images in and out as a repeating staggered wave. Initialize hides every bar
 * and then starts a coroutine that sets each bar's alpha every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConnectionSignalAnimator : MonoBehaviour
{
    [SerializeField]
    private List<Image> bars;

    public void Initialize()
    {
        this.bars.ForEach((bar) =>
        {
            var color = bar.color;
            color.a = 0;
            bar.color = color;
        });

        this.StartCoroutine(this.AnimateBars());
    }

    IEnumerator AnimateBars()
    {
        var progress = 0f;
        while (true)
        {
            for (var i = 0; i < this.bars.Count; i++)
            {
                var color = bars[i].color;
                // Each bar lags i/4.5 of a one-second cycle, so bar 2 trails bar 0 by about 0.44
                // s. The clamped sine keeps a bar invisible for half of each cycle.
                var localProgress = progress - ((float)i / 4.5f);

                color.a = Mathf.Clamp(Mathf.Sin(localProgress * 2 * Mathf.PI), 0, 1);
                bars[i].color = color;
            }
            progress += Time.deltaTime;
            yield return null;
        }
    }
}
