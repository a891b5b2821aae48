/*
 * Sets up a networked car once it is spawned. The owning peer makes it the camera and radar target
 * and broadcasts its car and paint choice. Every other peer renames its copy to "CarRemote" and
 * hands it to network-driven physics. The ChangeColor RPC later finds that car by name to repaint
 * it. Start handles a local restart outside the Splash level by retargeting the camera and radar
 * and clearing the loading state.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CarNetworkInit : MonoBehaviour
{
    public void OnNetworkInstantiate (NetworkMessageInfo msg)
    {
        if (networkView.isMine)
        {
            Camera.main.SendMessage("SetTarget", transform);            
            GUIRadar.mycar = transform;
            ((Behaviour)GetComponent("NetworkRigidbody")).enabled = false; //disable physics here to preseve controllability
            // Sends our car and paint indices to every other peer, but not to ourselves, so they
            // can tint their copy of this car; buffered, so a peer that connects later gets it too.
            networkView.RPC("ChangeColor", RPCMode.OthersBuffered, GUISettingss.selectCar, GUISettingss.selectedColor);
        }
        else
        {
            // ChangeColor looks up an object with exactly this name, so changing it changes which
            // car gets repainted.
            gameObject.name = "CarRemote";
            ((Car)GetComponent(typeof(Car))).SetEnableUserInput(false);
            ((Behaviour)GetComponent("NetworkRigidbody")).enabled = true;
            //this car is remote
            GUIRadar.othercar = transform;            
        }
    }
    
    public void Start ()
    {
        // Acts only while a restart is pending; setting gamestate to "STARTED" keeps a later Start
        // from repeating it.
        if(Application.loadedLevelName!="Splash" && GUINavegation.gamestate=="RESTART")
        {
            Camera.main.SendMessage("SetTarget", transform);            
            GUIRadar.mycar = transform;
            GUINavegation.gamestate = "STARTED";
            GUINavegation.loading=false;
        }
    }

    [RPC]
    public IEnumerator ChangeColor (int tCar, int tColor)
    {
        // Indices arrive over the network; any value outside the static arrays ends the coroutine
        // with no texture touched.
        if (tCar < 0 || tCar >= CarSpawnPrefab.carTextures.Length || tCar >= CarSpawnPrefab.masks.Length
            || tColor < 0 || tColor >= CarSpawnPrefab.theColors.Length)
            yield break;
        var myTexture = CarSpawnPrefab.carTextures[tCar];
        var myMask = CarSpawnPrefab.masks[tCar];
        var myColor = CarSpawnPrefab.theColors[tColor];
        var w = myTexture.width;
        var h = myTexture.height;
        var columnapixels = myMask.GetPixels(0);
        
        // If the remote peer chose a different model from ours, its shared texture in carTextures
        // is tinted in place, since our car does not use it.
        if(GUISettingss.selectCar != tCar)
        {
            var mytexturepixels = myTexture.GetPixels(0);
        
            for(var x=0;x<w;x++)
                for(var yy=0;yy<h;yy++)
            {
                // Per channel the result is texture*mask + paint*(1-mask), clamped to 0..1. With
                // texture 0.8, mask 0.25 and paint 0.4 this gives 0.2 + 0.3 = 0.5. A mask value of
                // 1 keeps the texture and 0 gives pure paint.
                mytexturepixels[x*w+yy].r = Mathf.Clamp(mytexturepixels[x*w+yy].r * columnapixels[x*w+yy].r + myColor.r * (1 - columnapixels[x*w+yy].r), 0.0f, 1.0f);
                mytexturepixels[x*w+yy].g = Mathf.Clamp(mytexturepixels[x*w+yy].g * columnapixels[x*w+yy].g + myColor.g * (1 - columnapixels[x*w+yy].g), 0.0f, 1.0f);
                mytexturepixels[x*w+yy].b = Mathf.Clamp(mytexturepixels[x*w+yy].b * columnapixels[x*w+yy].b + myColor.b * (1 - columnapixels[x*w+yy].b), 0.0f, 1.0f);            
            }                      
            myTexture.SetPixels(mytexturepixels, 0);
            myTexture.Apply();              
        }
        else
        {
            // Here the remote car uses our model, so tinting the shared texture would recolor our
            // own car; the remote car gets its own copy instead. The loop polls each frame because
            // the RPC can arrive before that car exists.
            var remoteCar = GameObject.Find("CarRemote");            
            while (!remoteCar)
            {
                yield return null;
                remoteCar = GameObject.Find("CarRemote");
            }
                            
            var childtransform = remoteCar.transform.Find("Carroceria");
            if(childtransform)
            {
                var texturenew = new Texture2D(1024,1024);
                texturenew.SetPixels(CarSpawnPrefab.carTextures[tCar].GetPixels(0));
                texturenew.Apply();                
                MeshRenderer bodyRenderer = null;
                bodyRenderer = (MeshRenderer)childtransform.GetComponentInChildren(typeof(MeshRenderer));
                // The copy goes onto the body renderer's material before tinting, so only the
                // remote car shows the opponent's colour.
                bodyRenderer.material.mainTexture = texturenew;

                var mytexturepixels = texturenew.GetPixels(0);
                for(var x=0;x<w;x++)
                    for(var yy=0;yy<h;yy++)
                {
                    mytexturepixels[x*w+yy].r = Mathf.Clamp(mytexturepixels[x*w+yy].r * columnapixels[x*w+yy].r + myColor.r * (1 - columnapixels[x*w+yy].r), 0.0f, 1.0f);
                    mytexturepixels[x*w+yy].g = Mathf.Clamp(mytexturepixels[x*w+yy].g * columnapixels[x*w+yy].g + myColor.g * (1 - columnapixels[x*w+yy].g), 0.0f, 1.0f);
                    mytexturepixels[x*w+yy].b = Mathf.Clamp(mytexturepixels[x*w+yy].b * columnapixels[x*w+yy].b + myColor.b * (1 - columnapixels[x*w+yy].b), 0.0f, 1.0f);            
                }
                texturenew.SetPixels(mytexturepixels, 0);
                texturenew.Apply();
            }                                   
        }
    }     
}
