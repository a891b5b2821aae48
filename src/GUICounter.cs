/*
 * Once a car has been created, shows a one-shot countdown of 3, 2, 1, GO on the attached GUIText,
 * one second per step, then sets the static accelcontrol to 1 and clears the text a second later.
 * In selection mode 2, only a non-server instance runs the countdown: it shows each step locally
 * through ApplyGlobalCounter and sends the same step to the other peers by RPC. In any other mode
 * the text is set directly. Start resets accelcontrol to 0 and re-arms the one-time trigger that
 * Update checks.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
[System.Serializable]
public class GUICounter : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// 0 until the countdown reaches GO, then 1; static, so every instance and any other class
    /// reads the same value.
    /// </summary>
    public static float accelcontrol;

    /// <summary>
    /// Guards Update so CountBack starts only once per Start, even though carcreated stays true on
    /// later frames.
    /// </summary>
    private bool notcounted;

    public GUICounter()
    {
        this.notcounted = true;
    }

    static GUICounter()
    {
    }

    public virtual void Start()
    {
        GUICounter.accelcontrol = 0;
        this.notcounted = true;
    }

    public virtual System.Collections.IEnumerator CountBack()
    {
        // In mode 2 a server instance does nothing here, so its text changes only through
        // ApplyGlobalCounter calls from other peers.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2))
        {
            if (!GUIQuabetix.server)
            {
                yield return new UnityEngine.WaitForSeconds(1f);
                StartCoroutine_Auto(ApplyGlobalCounter("3"));
                networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "3" });
                yield return new UnityEngine.WaitForSeconds(1f);
                StartCoroutine_Auto(ApplyGlobalCounter("2"));
                networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "2" });
                yield return new UnityEngine.WaitForSeconds(1f);
                StartCoroutine_Auto(ApplyGlobalCounter("1"));
                networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "1" });
                yield return new UnityEngine.WaitForSeconds(1f);
                StartCoroutine_Auto(ApplyGlobalCounter("GO"));
                networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "GO" });
                // The local ApplyGlobalCounter("GO") call also sets this flag and clears the text
                // after one second.
                GUICounter.accelcontrol = 1;
                yield return new UnityEngine.WaitForSeconds(1f);
                guiText.text = string.Empty;
            }
        }
        else
        {
            guiText.text = "3";
            yield return new UnityEngine.WaitForSeconds(1f);
            guiText.text = "2";
            yield return new UnityEngine.WaitForSeconds(1f);
            guiText.text = "1";
            yield return new UnityEngine.WaitForSeconds(1f);
            guiText.text = "GO";
            GUICounter.accelcontrol = 1;
            yield return new UnityEngine.WaitForSeconds(1f);
            guiText.text = string.Empty;
        }
    }

    public virtual void Update()
    {
        if (CarSpawnPrefab.carcreated && this.notcounted)
        {
            StartCoroutine_Auto(CountBack());
            this.notcounted = false;
        }
    }

    /// <summary>
    /// Sets the text to whatever string arrives. Only "GO" also sets accelcontrol to 1 and clears
    /// the text after one second, so "3" to "1" stay on screen until the next call overwrites them.
    /// </summary>
    [UnityEngine.RPC]
    public virtual System.Collections.IEnumerator ApplyGlobalCounter(string str)
    {
        guiText.text = str;
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(str, "GO"))
        {
            GUICounter.accelcontrol = 1;
            yield return new UnityEngine.WaitForSeconds(1f);
            guiText.text = string.Empty;
        }
    }

    public virtual void Main()
    {
    }
}
