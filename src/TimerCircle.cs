using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts whole seconds down in a text, then calls back.
/// </summary>
public class TimerCircle : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    public void StartTimer(float seconds, Action onEnd)
    {
        StartCoroutine(CountDown(Time.time + seconds, onEnd));
    }

    IEnumerator CountDown(float endTime, Action onEnd)
    {
        while (Time.time < endTime)
        {
            _text.text = Mathf.CeilToInt(endTime - Time.time).ToString();
            yield return null;
        }
        onEnd();
    }
}
