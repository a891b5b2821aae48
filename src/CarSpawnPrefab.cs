/*
 * Spawns the player's car, plus a computer-driven car beside it in one mode, either locally or
 * through Network.Instantiate. It then tints the chosen car's shared body texture with the chosen
 * paint. Networked games with selectionGame above 1 spawn from OnNetworkLoadedLevel and local
 * restarts spawn from Start. When selectionGame is below 2, Update waits until ModifyTerrain
 * reports the island built. The static carcreated flag and the instance flag altcreated keep
 * Update from spawning twice. The static texture, mask and colour arrays are shared with
 * CarNetworkInit's ChangeColor RPC.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class CarSpawnPrefab : MonoBehaviour
{
    public Transform[] playerPrefab;
    public Transform[] computerPrefab;
    public static bool carcreated;
    public Texture2D splatMap;    
    public float dist = 4.0f;
    private bool altcreated = false;        
    /// <summary>
    /// Indexed by car selection, in parallel with masks; entries are repainted in place, so a
    /// change shows on every car using that texture.
    /// </summary>
    public static Texture2D[] carTextures;        
    public static Texture2D[] masks;    
    public static Color[] theColors;
    public static bool firstrun = true;

    //The server spawn prefabs but all the client receive now
    public void OnNetworkLoadedLevel ()
    { 
      var spawnpoint = new Vector3();
      // The server spawns on this marker and a client dist units to its left, so the two cars do
      // not start on top of each other.
      if(GUIQuabetix.server)
          spawnpoint = transform.position;
      else
          spawnpoint = transform.TransformPoint(Vector3.left * dist);
      if(GUISettingss.selectionGame>1)
      {  
        var myclone = Network.Instantiate(playerPrefab[GUISettingss.selectCar], spawnpoint, transform.rotation, 0);
        myclone.name = "Car";
        // Tinting runs only for colour indices below 8; any other value leaves the texture as it
        // is.
        if(GUISettingss.selectedColor<8)
            ChangeColor();
        carcreated = true;
        GUINavegation.gamestate = "STARTEDONLINE";
        Wheel.splatMap = splatMap;
      }
    }
    public void Start ()
    {
        // Reset on every scene load because carcreated is static and would otherwise carry over
        // from the previous race.
        carcreated = false;
        altcreated = false;
        // The marker turns around and then moves along its new local right. Its later left-offset
        // point, TransformPoint(left*dist), therefore lands back on the marker's unrotated
        // position.
        if(GUISettingss.countercourse){
            transform.Rotate(Vector3.up*180.0f);
            transform.Translate(Vector3.right * dist);
        }
        if(GUINavegation.gamestate=="RESTART" && GUISettingss.selectionGame>1 )
            StartCoroutine(InstantiateCar());
    }
    public IEnumerator InstantiateCar ()
    {
        Transform mycar;
        mycar = (Transform)Object.Instantiate(playerPrefab[GUISettingss.selectCar], transform.position, transform.rotation);
        mycar.name = "Car";
        if(GUISettingss.selectedColor<8)
            ChangeColor();            
        if(GUISettingss.selectionMode == 1)
        {
            var pos = new Vector3();
            pos = transform.TransformPoint(Vector3.left * dist);
            Transform compcar;
            if(GUISettingss.sameCar)
                compcar = (Transform)Object.Instantiate(computerPrefab[GUISettingss.selectCar], pos, transform.rotation);
            else
            {
                var randomcar = Random.Range(0, GUISettingss.Car.Length);
                compcar = (Transform)Object.Instantiate(computerPrefab[randomcar], pos, transform.rotation);
            }
            compcar.name = "CarAI";
            GUIRadar.othercar = compcar;
        }
        Wheel.splatMap = splatMap;
        // Two half-second waits, about one second in all, come before the sound and the water
        // check; carcreated stays false until they end.
        yield return new WaitForSeconds(0.5f);
        audio.Play();
        yield return new WaitForSeconds(0.5f);
        
        var playerCar = GameObject.Find("Car");
        // A car that has ended up below the water level is put back on the marker with its
        // velocity and spin cleared.
        if(playerCar.transform.position.y < UnderwaterEffects.waterLevel){        
            playerCar.transform.position = transform.position;
            playerCar.transform.rotation = transform.rotation;
            playerCar.rigidbody.velocity = new Vector3(0,0,0);
            playerCar.rigidbody.angularVelocity = new Vector3(0,0,0);        
        }
        carcreated = true;
    }

    public void Update ()
    {
        // Polls until a spawn has begun. altcreated is set as well because InstantiateCar sets
        // carcreated only after its waits.
        if(!carcreated && !altcreated)
        {
            if(GUISettingss.selectionGame<2)
            { 
                if(ModifyTerrain.islandcreated)
                {
                    if(GUISettingss.selectionMode == 2)
                    {
                        var spawnpoint = new Vector3();
                        if(GUIQuabetix.server)
                            spawnpoint = transform.position;
                        else
                            spawnpoint = transform.TransformPoint(Vector3.left * dist);
                        var myclone = Network.Instantiate(playerPrefab[GUISettingss.selectCar], spawnpoint, transform.rotation, 0);
                        myclone.name = "Car";
                        if(GUISettingss.selectedColor<8)
                            ChangeColor();
                        carcreated = true;
                        altcreated = true;                       
                        GUINavegation.gamestate = "STARTEDONLINE";
                        Wheel.splatMap = splatMap;
                    }
                    else
                    {
                        StartCoroutine(InstantiateCar());
                        altcreated = true;
                    }
                }
            }
        }
    }

    public void ChangeColor ()
    {
        var myTexture = carTextures[GUISettingss.selectCar];
        var myMask = masks[GUISettingss.selectCar];
        var myColor = theColors[GUISettingss.selectedColor];
        var w = myTexture.width;
        var h = myTexture.height;
        var mytexturepixels = myTexture.GetPixels(0);
        var columnapixels = myMask.GetPixels(0);

        // Same blend as the RPC: each channel becomes texture*mask + paint*(1-mask), clamped to
        // 0..1, so white mask areas keep the original and black ones take the paint.
        for(var x=0;x<w;x++)
            for(var yy=0;yy<h;yy++)
        {
            mytexturepixels[x*w+yy].r = Mathf.Clamp(mytexturepixels[x*w+yy].r * columnapixels[x*w+yy].r + myColor.r * (1 - columnapixels[x*w+yy].r), 0.0f, 1.0f);
            mytexturepixels[x*w+yy].g = Mathf.Clamp(mytexturepixels[x*w+yy].g * columnapixels[x*w+yy].g + myColor.g * (1 - columnapixels[x*w+yy].g), 0.0f, 1.0f);
            mytexturepixels[x*w+yy].b = Mathf.Clamp(mytexturepixels[x*w+yy].b * columnapixels[x*w+yy].b + myColor.b * (1 - columnapixels[x*w+yy].b), 0.0f, 1.0f);            
        }                      

        myTexture.SetPixels(mytexturepixels, 0);
        myTexture.Apply();
    }

    public IEnumerator OnPlayerDisconnected (NetworkPlayer player)
    {
        Debug.Log("Server destroying player");
        // Clears the buffered group-0 RPCs the player sent, such as ChangeColor, so later joiners
        // do not receive them, then destroys that player's network objects.
        Network.RemoveRPCs(player, 0);
        Network.DestroyPlayerObjects(player);
        GUINavegation.chatLog = string.Concat(GUINavegation.chatLog + "\nGame terminated by ", GUIQuabetix.opponent, "\nDisconnecting...");
    
        GUINavegation.showchat = true;
        
        // The pause keeps the disconnect message on screen for two seconds before StopGame runs.
        yield return new WaitForSeconds(2);
        GUINavegation.StopGame();
    }
}
