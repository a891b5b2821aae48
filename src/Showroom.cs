/*
 * Runs a rotating car showroom: it shows only the car picked in GUISettingss, repaints that car's
 * texture when the picked color changes, and plays looping music with timed vocal clips. Start
 * copies each car texture's pixels into the static mainSprayText textures and hands the texture,
 * mask and color arrays to CarSpawnPrefab. Update compares the GUISettingss picks with last
 * frame's values to decide when to repaint or swap cars. The per-car picks are kept in the static
 * tempColors, so they outlive the scene.
 */
using UnityEngine;

[System.Serializable]
public class Showroom : MonoBehaviour
{
	public  float rotationspeed=2;
	public GameObject[] cars;
	private int prevcar;
	public  Texture2D[] carTextures;
	public  Texture2D[] masks;
	public  Color[] theColors;
	/// <summary>
	/// Per-car color pick: values below 8 index theColors, and 8 or more restore the mainSprayText
	/// copy.
	/// </summary>
	public static int[] tempColors = new int[]{8,8,8,8,8,8,8};
	private int prevcolor;
	public static Texture2D[] mainSprayText = new Texture2D[7];
	private bool audioA = true;
	public AudioClip BDrive;
	
	private Color[] tempText1;
	private Color[] tempText2;
	private Color[] tempText3;
	private Color[] tempText4;
	private Color[] tempText5;
	private Color[] tempText6;
	private Color[] tempText7;
	private Color[][] tempTexts;
	
	public AudioSource altSound;
	public AudioClip[] vocals;
	public GameObject mainSpray1;
	public GameObject mainSpray2;
	
	void Start () {
		tempText1 = carTextures[0].GetPixels(0);
		tempText2 = carTextures[1].GetPixels(0);
		tempText3 = carTextures[2].GetPixels(0);
		tempText4 = carTextures[3].GetPixels(0);
		tempText5 = carTextures[4].GetPixels(0);
		tempText6 = carTextures[5].GetPixels(0);
		tempText7 = carTextures[6].GetPixels(0);
		tempTexts = new Color[][]{tempText1,tempText2,tempText3,tempText4,tempText5,tempText6,tempText7};
		
		HideCars();
		prevcar=GUISettingss.selectCar;
		prevcolor=GUISettingss.selectedColor;
		cars[GUISettingss.selectCar].SetActiveRecursively(true);
		audioA = true;
		// mainSprayText is static, so these copies are made only once and survive later loads of
		// the scene; SetPixels needs the source pixel count to match 1024 by 1024.
		for(int i = 0; i<7; i++){			
			if(!mainSprayText[i]){
				mainSprayText[i] = new Texture2D (1024, 1024);
				mainSprayText[i].SetPixels(tempTexts[i],0);
				mainSprayText[i].Apply();
			}
		}
		(mainSpray1.GetComponent(typeof(MeshRenderer)) as MeshRenderer).materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
		(mainSpray2.GetComponent(typeof(MeshRenderer)) as MeshRenderer).materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
		CarSpawnPrefab.carTextures=carTextures;
		CarSpawnPrefab.masks=masks;
		CarSpawnPrefab.theColors=theColors;
	}
	
	public void HideCars(){
		for(int i=0;i<GUISettingss.Car.Length;i++){
			cars[i].SetActiveRecursively(false);
		}
	}
	
	void Update () {
		transform.Rotate(0,Time.deltaTime*rotationspeed,0);
		if(prevcolor!=GUISettingss.selectedColor){
			if(GUISettingss.selectedColor < 8){
				ModifyTexture(carTextures[GUISettingss.selectCar],masks[GUISettingss.selectCar],theColors[GUISettingss.selectedColor]);
			}else{//mainspray
				carTextures[GUISettingss.selectCar].SetPixels(mainSprayText[GUISettingss.selectCar].GetPixels(0),0);
				carTextures[GUISettingss.selectCar].Apply();
			}
			tempColors[GUISettingss.selectCar] = GUISettingss.selectedColor;
		}
		
		if(prevcar!=GUISettingss.selectCar){
			HideCars();
			cars[GUISettingss.selectCar].SetActiveRecursively(true);
			// Restoring the car's saved pick here, and then storing it in prevcolor below, keeps
			// the swap from causing a repaint on the next frame.
			GUISettingss.selectedColor = tempColors[GUISettingss.selectCar];
			(mainSpray1.GetComponent(typeof(MeshRenderer)) as MeshRenderer).materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
			(mainSpray2.GetComponent(typeof(MeshRenderer)) as MeshRenderer).materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
		}
		prevcar=GUISettingss.selectCar;
		prevcolor=GUISettingss.selectedColor;
		
		if(!GUISettingss.music){
			audio.volume = 0;
			altSound.volume = 0;
		}else{
			audio.volume = 1;
			altSound.volume = 0.6f;
		}
		
	}
	
	/// <summary>
	/// Blends each channel as pixel*mask + color*(1-mask), so a mask of 1 keeps the pixel and a
	/// mask of 0 takes the color; for example, pixel 0.2, mask 0.5 and color 1 give 0.1 + 0.5 =
	/// 0.6. The texture is changed in place.
	/// </summary>
	public void ModifyTexture(Texture2D carTexture,Texture2D mask,Color theColor){
		int width = carTexture.width;
		int height = carTexture.height;
		
		Color[] myPixels = carTexture.GetPixels(0);
		Color[] maskPixels = mask.GetPixels(0);
				
		for(int i=0;i<width;i++){
			for(int j=0;j<height;j++){
				myPixels[j*width+i].r = Mathf.Clamp(myPixels[j*width+i].r*maskPixels[j*width+i].r + theColor.r*(1-maskPixels[j*width+i].r),0,1);
				myPixels[j*width+i].g = Mathf.Clamp(myPixels[j*width+i].g*maskPixels[j*width+i].g + theColor.g*(1-maskPixels[j*width+i].g),0,1);
				myPixels[j*width+i].b = Mathf.Clamp(myPixels[j*width+i].b*maskPixels[j*width+i].b + theColor.b*(1-maskPixels[j*width+i].b),0,1);
			}
		}	
		
		
		carTexture.SetPixels(myPixels,0);
		carTexture.Apply();
        }
		
		void FixedUpdate () {
			if(audioA){
			// Switches once from the first clip to looping BDrive, either after 8.6 s of that clip
			// or once 5 s have passed with nothing playing.
			if(audio.time > 8.6f || (Time.timeSinceLevelLoad > 5 && !audio.isPlaying) ){
				audio.clip = BDrive;
				audio.loop = true;
				audio.Play();
				audioA = false;
			}}
				if(!audioA){
					// Each window covers 0.05 s of the loop, and the isPlaying check blocks a
					// retrigger while a vocal is still sounding.
					if(!altSound.isPlaying && audio.time > 1.03f && audio.time < 1.08f && Time.timeSinceLevelLoad < 80){
						altSound.clip = vocals[0];
						altSound.Play();
					}
					if(!altSound.isPlaying && audio.time > 6.35f && audio.time < 6.4f && Time.timeSinceLevelLoad < 80){
						altSound.clip = vocals[1];
						altSound.Play();
					}
					if(Time.timeSinceLevelLoad > 20 && Time.timeSinceLevelLoad < 60){
						for(int i=1;i<30;i++){
							// The windows recur every 8.7 s; for example, i=1 gives 9.73 to 9.78
							// s. Random.Range with ints excludes 6, so vocals 2 to 5 are picked.
							if(!altSound.isPlaying && audio.time > 1.03f+i*8.7f && audio.time < 1.08f+i*8.7f){	
								altSound.clip = vocals[Random.Range(2, 6)];
								altSound.Play();
							}
						}
					}
				}
			}
}
