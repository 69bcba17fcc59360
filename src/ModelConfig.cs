/*
 * Loads the 3D model file at ModelName when the component starts and attaches it as a child of
 * this object. The file is read as text and parsed as FBX if the name contains ".fbx" in any case,
 * otherwise as OBJ. The model then gets AssetMaterial, is scaled so its largest side is 10 units,
 * is given a grey paint colour and is moved so its bounds centre sits at the world origin.
 */
using UnityEngine;

public class ModelConfig : MonoBehaviour {
	
	public string ModelName =string.Empty;
	public Material AssetMaterial;
	/// <summary>
	/// Set only by LoadM, so ChangeColor needs Start to have run first.
	/// </summary>
	GameObject G=null;

	// Use this for initialization
	void Start () {
		LoadM();
	}

	public void ChangeColor () {
		foreach(MeshRenderer mr in G.GetComponentsInChildren<MeshRenderer>())
			mr.material.SetColor("_Paint",new Color(255,255,255,255));
	}
	
	public void OnGUI(){

	}

	void LoadM()
	{
		System.IO.TextReader textReader = System.IO.File.OpenText(ModelName);
		string data = textReader.ReadToEnd();
		textReader.Close();
		if(ModelName.ToLower().IndexOf(".fbx")!=-1)
		{
			G = FBXCreator.CreateFromText(data,false);
			MeshRenderer[] rens = G.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer mr in rens)
				mr.material = AssetMaterial; //Special Shader
			G.GetComponent<Renderer>().material = AssetMaterial;
			G.transform.parent = gameObject.transform; //Model Is Child of this
			G.transform.localPosition = Vector3.zero;

			rens = G.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer mr in rens)
			{
				MeshFilter mf = mr.gameObject.GetComponent<MeshFilter>();
				// Each FBX sub-mesh gets a collider built from its own shared mesh.
				MeshCollider mc = mr.gameObject.AddComponent<MeshCollider>(); //Add Collider Out
				mc.sharedMesh = mf.sharedMesh;
			}
		}
		else
		{
			G = OBJCreator.CreateFromText(data,"ModelSample",false);

			G.GetComponent<Renderer>().material = AssetMaterial;
			G.transform.parent = gameObject.transform; //Model Is Child of this
			G.transform.localPosition = Vector3.zero;
		}

		//Model Should be 10 Meters Wide on its largest side...
		float Scale = 1;
		// Only the root renderer's bounds are measured, so child meshes do not count towards the
		// size.
		float mx = G.GetComponent<Renderer>().bounds.size.x;
		if(G.GetComponent<Renderer>().bounds.size.y>mx) mx=G.GetComponent<Renderer>().bounds.size.y;
		if(G.GetComponent<Renderer>().bounds.size.z>mx) mx=G.GetComponent<Renderer>().bounds.size.z;
		// For example, a largest side of 20 gives a scale of 0.5.
		Scale = 10/mx;
		G.transform.localScale = new Vector3(Scale,Scale,Scale);
		G.transform.rotation = Quaternion.identity;

		//Set colour for editing
		MeshRenderer mr2 = G.GetComponent<MeshRenderer>();
		mr2.material.SetColor("_Paint",new Color(0.5f,0.5f,0.5f,1));
		MeshRenderer[] rens2 = G.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr3 in rens2)
			mr3.material.SetColor("_Paint",new Color(0.5f,0.5f,0.5f,1));

		Bounds mb = mr2.bounds;
		// Moving the model by minus its bounds centre puts that centre on the world origin.
		G.transform.position = G.transform.position - mb.center;
	}
}
