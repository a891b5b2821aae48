/// <summary>
/// Swaps this object's main texture between normal, hover and pressed images as the mouse enters,
/// leaves and clicks it. On release it adds addition to the shared GUISettingss.selectCar index and
/// wraps the result around the Car array.
/// </summary>
[System.Serializable]
public class CarSelector : UnityEngine.MonoBehaviour
{
    public int addition;
    public UnityEngine.Texture2D normalText;

    public UnityEngine.Texture2D overText;

    public UnityEngine.Texture2D clickText;

    /// <summary>
    /// True while the normal texture is shown, so OnMouseOver sets the hover texture once rather
    /// than every frame.
    /// </summary>
    private bool isnormal;

    public CarSelector()
    {
        isnormal = true;
    }

    public virtual void OnMouseOver()
    {
        if (isnormal)
        {
            renderer.material.SetTexture("_MainTex", overText);
            isnormal = false;
        }
    }

    public virtual void OnMouseUp()
    {
        GUISettingss.selectCar = checked(GUISettingss.selectCar + addition);
        // With three cars, 0 plus -1 gives -1, which becomes 2; 2 plus 1 gives 3, which resets to
        // 0.
        if (GUISettingss.selectCar < 0) GUISettingss.selectCar = checked(GUISettingss.Car.Length - 1);
        if (GUISettingss.selectCar > checked(GUISettingss.Car.Length - 1)) GUISettingss.selectCar = 0;
        renderer.material.SetTexture("_MainTex", normalText);
        isnormal = true;
    }

    public virtual void OnMouseEnter()
    {
        renderer.material.SetTexture("_MainTex", overText);
        isnormal = false;
    }

    public virtual void OnMouseExit()
    {
        renderer.material.SetTexture("_MainTex", normalText);
        isnormal = true;
    }

    public virtual void OnMouseDown()
    {
        renderer.material.SetTexture("_MainTex", clickText);
        isnormal = false;
    }
}
