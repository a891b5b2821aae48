using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
[System.Serializable]
public class GUICounter : UnityEngine.MonoBehaviour
{
    public static float accelcontrol;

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
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2))
        {
            if (!GUIQuabetix.server)
            {
                yield return new UnityEngine.WaitForSeconds(1f);
                ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUICounter)this).ApplyGlobalCounter("3"));
                ((UnityEngine.Component)this).networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "3" });
                yield return new UnityEngine.WaitForSeconds(1f);
                ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUICounter)this).ApplyGlobalCounter("2"));
                ((UnityEngine.Component)this).networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "2" });
                yield return new UnityEngine.WaitForSeconds(1f);
                ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUICounter)this).ApplyGlobalCounter("1"));
                ((UnityEngine.Component)this).networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "1" });
                yield return new UnityEngine.WaitForSeconds(1f);
                ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUICounter)this).ApplyGlobalCounter("GO"));
                ((UnityEngine.Component)this).networkView.RPC("ApplyGlobalCounter", UnityEngine.RPCMode.Others, new System.Object[] { "GO" });
                GUICounter.accelcontrol = (float)1;
                yield return new UnityEngine.WaitForSeconds(1f);
                ((UnityEngine.Component)this).guiText.text = (string)string.Empty;
            }
        }
        else
        {
            ((UnityEngine.Component)this).guiText.text = (string)"3";
            yield return new UnityEngine.WaitForSeconds(1f);
            ((UnityEngine.Component)this).guiText.text = (string)"2";
            yield return new UnityEngine.WaitForSeconds(1f);
            ((UnityEngine.Component)this).guiText.text = (string)"1";
            yield return new UnityEngine.WaitForSeconds(1f);
            ((UnityEngine.Component)this).guiText.text = (string)"GO";
            GUICounter.accelcontrol = (float)1;
            yield return new UnityEngine.WaitForSeconds(1f);
            ((UnityEngine.Component)this).guiText.text = (string)string.Empty;
        }
    }

    public virtual void Update()
    {
        if (CarSpawnPrefab.carcreated && this.notcounted)
        {
            ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUICounter)this).CountBack());
            this.notcounted = false;
        }
    }

    [UnityEngine.RPC]
    public virtual System.Collections.IEnumerator ApplyGlobalCounter(string str)
    {
        ((UnityEngine.Component)this).guiText.text = (string)str;
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(str, "GO"))
        {
            GUICounter.accelcontrol = (float)1;
            yield return new UnityEngine.WaitForSeconds(1f);
            ((UnityEngine.Component)this).guiText.text = (string)string.Empty;
        }
    }

    public virtual void Main()
    {
    }
}
