/*
 * Lets the user pick a model file and three PNG textures through a FileBrowser drawn in OnGUI. The
 * Action field records which picker is open, and it decides which path field is filled and which
 * loader runs. LoadM replaces the current model, gives it AssetMaterial, pauses any Laminator and
 * links it to the slider, scales the model to 10 units and centres it. Each texture loader decodes
 * its file and sets it on every MeshRenderer. Update follows the colour picker, takes screenshots
 * over several frames with the UI hidden, and cycles the background colour.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

//For Any Model
//Colour The Model.
//Load Textures.
//Load Model.

public class ModelPreviewTD : MonoBehaviour {

	public ColorPicker CP;
	public Slider AnimSlider=null;
	public string ModelName =string.Empty;
	public string DiffuseName =string.Empty;
	public string SurfaceName =string.Empty;
	public string NormalMapName =string.Empty;
	public Material AssetMaterial;
	public Material AssetMaterialBump;

	bool Browsing=false;
	FileBrowser FB;
	/// <summary>
	/// 0 is the model, 1 the diffuse map, 2 the surface map and 3 the normal map.
	/// </summary>
	int Action=0;
	Color LastCol=Color.white;

	GameObject G=null;
	Laminator AnimationControl=null;

	public GameObject UserInterface;

	/// <summary>
	/// Pressing P hides the UI and sets PendingShot. The next Update captures the shot and sets
	/// ResetShot, and the Update after that shows the UI again.
	/// </summary>
	bool PendingShot=false;
	bool ResetShot = false;
	/// <summary>
	/// The first press of C moves from 0 to 1, so the first background colour in the list is
	/// skipped.
	/// </summary>
	int cindx=0;

	// Use this for initialization

	void Start () {
		CP.CurrentColor=Color.white;
		LoadModel();
		Action=0;
	}

	public void ChangeColor () {
		if(G==null) return;
		foreach(Renderer r in G.GetComponentsInChildren<Renderer>())
			r.material.SetColor("_Paint",CP.CurrentColor);
	}
	
	public void LoadModel(){
		Browsing=true;
		Debug.Log("Trying To Display UI");
		FB = new FileBrowser();
		FB.extensions.Add(".fbx");
		FB.extensions.Add(".obj");
		Action=0;

	}

	public void LoadDiffuse(){
		Browsing=true;
		FB = new FileBrowser();
		FB.extensions.Add(".png");
		Action=1;
	}
	
	public void LoadSurface(){
		Browsing=true;
		FB = new FileBrowser();
		FB.extensions.Add(".png");
		Action=2;
	}
	
	public void LoadNormalMap(){
		Browsing=true;
		FB = new FileBrowser();
		FB.extensions.Add(".png");
		Action=3;
	}

	/// <summary>
	/// Uses the stored paths, so all three textures must already have been chosen; with no model
	/// loaded nothing is textured.
	/// </summary>
	public void ReloadTextures(){
		LoadS();
		LoadD();
		LoadN();
	}

	public void OnGUI(){
		if(Browsing)
		{
			// A true result means the browser is finished, and a null outputFile is the cancel
			// case.
			if(FB.draw())
			{
				if(FB.outputFile==null)
				{
					//Hit Cancel
					Debug.Log("Cancel hit");
					Browsing=false;
				}
				else
				{
					//got File
					Debug.Log("Ouput File = \""+FB.outputFile + "\"");
					string s = FB.outputFile.ToString();
					if(Action==0)
					{
						ModelName=s;
						LoadM();
					}
					if(Action==1)
					{
						DiffuseName=s;
						LoadD();
					}
					if(Action==2)
					{
						SurfaceName=s;
						LoadS();
					}
					if(Action==3)
					{
						NormalMapName=s;
						LoadN();
					}
					Browsing=false;
				}
			}
		}
	}

	public void AnimationPosChanged(float A){
		// A slider value of 50 gives Perc 0.5.
		if(AnimationControl!=null) AnimationControl.Perc = A/100.0f;
	}

	void LoadM()
	{
		AnimationControl = null;
		//Reset Animation
		AnimSlider.gameObject.SetActive(false);

		//Only Allow One...
		if(G!=null) Destroy(G);
		Debug.Log("Loading Object from 3D Model File...");
		bool isbin = FBXImporter.IsBinary(ModelName);
		
		if(!isbin)
		{
			TextReader textReader = File.OpenText(ModelName);
			string data = textReader.ReadToEnd();
			textReader.Close();

			// A text file starting with ';' is treated as ASCII FBX. An empty file makes data[0]
			// throw.
			if(data[0]==';')
			{
				G = FBXCreator.CreateFromText(data,false);
			}
			else
			{
				//Could be .obj
				G = OBJCreator.CreateFromText(data,"ModelSample",false);
			}
		}				
		else
		{
			G = FBXCreator.CreateFromBinaryFile(ModelName,false);
		}

		// On a failed load the slider stays hidden and AnimationControl stays null.
		if(G==null) return;

		ModelInternalBehaviours MIB = new ModelInternalBehaviours();
		MIB.Apply(G);

		//Turn Animation Off
		Laminator[] lams = G.GetComponentsInChildren<Laminator>();
		foreach(Laminator l in lams)
		{
			// Stopping playback leaves the pose to the slider alone, through Perc.
			l.Speed=0;
			l.Loop = false;
		}
		

		Renderer[] rens = G.GetComponentsInChildren<Renderer>();
		foreach(Renderer mr in rens)
			mr.material = AssetMaterial; //Special Shader
		G.transform.parent = gameObject.transform; //Model Is Child of this
		G.transform.localPosition = Vector3.zero;
		// The transform is reset so that a previous scale does not distort the bounds measured
		// below.
		G.transform.localScale = Vector3.one;
		G.transform.localRotation = Quaternion.identity;

		//Model Should be 10 Meters Wide on its largest side...
		float Scale = 1;
		Laminator L = G.GetComponentInChildren<Laminator>();
		if(L!=null)
		{
			AnimSlider.gameObject.SetActive(true);
			AnimationControl = L;
		}

		Bounds mb = scriptperspective.GetAssetBounds(G);
		float mx = mb.size.x;
		if(mb.size.y>mx) mx=mb.size.y;
		if(mb.size.z>mx) mx=mb.size.z;

		// For example, bounds of 2 by 5 by 4 give mx = 5 and a scale of 2.
		Scale = 10/mx;
		G.transform.localScale = new Vector3(Scale,Scale,Scale);
		G.transform.rotation = Quaternion.identity;
		Debug.Log("Model Size: "+mx+" ( "+mb.size+" ) - Display Scale: "+Scale);


		//Set colour for editing
		//Cannot Set in Colour Range.
		foreach(Renderer mr3 in rens)
			mr3.material.SetColor("_Paint",new Color(0,1,0,1));

		// The bounds are measured again because scaling changed them. Subtracting the centre
		// places the model's middle at the world origin.
		mb = scriptperspective.GetAssetBounds(G);
		G.transform.position = G.transform.position - mb.center;

	}

	void LoadD()
	{
		// With no model loaded there is nothing to texture; the name picked is kept.
		if(G==null) return;
		int SZ=1024;
		// The buffer is sized to the whole file, which is read in one call.
		SZ=(int)new FileInfo(DiffuseName).Length;
		byte[] tdata = new byte[SZ];
		FileStream fs = File.OpenRead(DiffuseName);
		fs.Read(tdata,0,SZ);
		fs.Close();
		
		// The 2x2 size is a placeholder, because LoadImage resizes the texture to the PNG's size.
		Texture2D t = new Texture2D(2,2);
		t.LoadImage(tdata);
		t.wrapMode=TextureWrapMode.Repeat;

		MeshRenderer[] rens = G.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in rens)
		{
			mr.material.SetTexture("_MainTex",t); //Special Shader
			AdvancedLOD.UpdateBaseMaterial("_MainTex",mr);
		}
		                               
	}

	void LoadS()
	{
		if(G==null) return;
		int SZ=1024;
		SZ=(int)new FileInfo(SurfaceName).Length;
		byte[] tdata = new byte[SZ];
		FileStream fs = File.OpenRead(SurfaceName);
		fs.Read(tdata,0,SZ);
		fs.Close();
		
		Texture2D t = new Texture2D(2,2);
		t.LoadImage(tdata);
		t.wrapMode=TextureWrapMode.Repeat;
		
		MeshRenderer[] rens = G.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in rens)
		{
			mr.material.SetTexture("_Surfacing",t); //Special Shader
			AdvancedLOD.UpdateBaseMaterial("_Surfacing",mr);
		}
	}

	void LoadN()
	{
		if(G==null) return;
		int SZ=1024;
		SZ=(int)new FileInfo(NormalMapName).Length;
		byte[] tdata = new byte[SZ];
		FileStream fs = File.OpenRead(NormalMapName);
		fs.Read(tdata,0,SZ);
		fs.Close();
		
		Texture2D t = new Texture2D(2,2);
		t.LoadImage(tdata);
		t.wrapMode=TextureWrapMode.Repeat;
		
		MeshRenderer[] rens = G.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in rens)
		{
			// A normal map needs the bump shader, so the shader is swapped only where it differs.
			if(mr.material.shader!=AssetMaterialBump.shader)
				mr.material.shader=AssetMaterialBump.shader;
			
			mr.material.SetTexture("_Normals",t); //Special Shader
			AdvancedLOD.UpdateBaseMaterial("_Normals",mr);
		}
	}

	// Update is called once per frame
	void Update () {
		// Paint is written only when the picker changes. LastCol starts at white, matching the
		// white picker set in Start.
		if(CP.CurrentColor!=LastCol)
		{
			LastCol=CP.CurrentColor;

			if(G!=null)
			{
				Renderer[] rens = G.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in rens)
				{
					r.material.SetColor("_Paint",LastCol);
				}
			}
		}

		// This is checked before PendingShot, so the UI stays hidden for the frame in which the
		// capture is taken.
		if(ResetShot)
		{
			UserInterface.SetActive(true);
			CP.gameObject.SetActive(true);
			ResetShot=false;
		}

		if(PendingShot)
		{
			string DName = Path.GetDirectoryName(Path.GetFullPath(ModelName));
			Debug.Log("Directory for "+ModelName+" is "+DName);

			// For example, /m/car.fbx gives /m/car.png. Any existing file is deleted first, and
			// the shot is taken at twice the screen resolution.
			string fname = DName+Path.DirectorySeparatorChar+Path.GetFileNameWithoutExtension(ModelName)+".png";
			Debug.Log("Capturing Screenshot: "+fname);
			if(File.Exists(fname))
				File.Delete(fname);
			ScreenCapture.CaptureScreenshot(fname,2);
			PendingShot=false;
			ResetShot=true;
		}

		// With no model there is no file to put the shot beside.
		if(Input.GetKeyDown(KeyCode.P) && G!=null)
		{
			CP.gameObject.SetActive(false);
			UserInterface.SetActive(false);
			PendingShot=true;
		}
		if(Input.GetKeyDown(KeyCode.C))
		{
			Color[] cols = new Color[] {new Color(0.3f,0.0f,0.3f),new Color(0.0f,0.0f,0.0f),new Color(1,1,1),new Color(0.5f,0.5f,0.5f),new Color(0.75f,0.25f,0.25f)};
			cindx++;
			// The index wraps back to 0 after the fifth colour.
			if(cindx>=cols.Length) cindx=0;
			Camera.main.backgroundColor=cols[cindx];
		}


	}

}
