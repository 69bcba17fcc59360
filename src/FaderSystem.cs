/*
 * Fades scene objects out and back in by swapping each renderer's shaders and animating the alpha
 * of one colour property over one second. FadeItem, UnFadeItem, AllBut and Cancel record
 * per-object state in AllItems and queue objects in ActiveItems. Update then eases each queued
 * object from Initial to Amount with SmoothStep and, once a second has passed, applies the end
 * state and drops it from the queue. An end value of 0 turns off the renderer and collider, a
 * value of at least 0.98 passes the object to ShaderHistory.Remove, and any other value keeps the
 * faded alpha. Cancel sends every entry back to 1 and sets Cancelling, so Update forgets finished
 * entries and clears Exceptions once none remain.
 */
using System.Collections.Generic;
using UnityEngine;


public class FaderSystem : MonoBehaviour
{
    /// <summary>
    /// Rules matched against a material's original shader name to choose a replacement shader and
    /// the colour property whose alpha is animated; materials with no match get DefaultShader and
    /// DefaultAlphaColour.
    /// </summary>
    public ShaderSwap[] Swapping;
    
    public Shader DefaultShader;
    public string DefaultAlphaColour;
    /// <summary>
    /// Target alpha that AllBut passes to FadeItem for every object it fades.
    /// </summary>
    public float DefaultAlpha;

    /// <summary>
    /// Objects AllBut skips. FadeItem takes out an object's first occurrence when it creates an
    /// entry for it, and Update clears the list when a cancel finishes.
    /// </summary>
    public List<GameObject> Exceptions = new List<GameObject>();
    /// <summary>
    /// Every object this system has touched, with its fade state; entries outlive a finished fade
    /// so a later fade or cancel can reuse the recorded shaders and flags.
    /// </summary>
    Dictionary<GameObject, FadedItem> AllItems = new Dictionary<GameObject, FadedItem>();
    /// <summary>
    /// Objects Update is animating; each leaves the queue once its one-second leg is over.
    /// </summary>
    List<GameObject> ActiveItems = new List<GameObject>();
    /// <summary>
    /// Set whenever the queue changes; Update reports the change through DebugList and resets it.
    /// </summary>
    bool ActiveListChanged;
    /// <summary>
    /// While true, Update removes entries whose fade back to 1 has finished.
    /// </summary>
    public bool Cancelling;

    public int SafeLayer = 13;
    /// <summary>
    /// Records that AllBut turned off the main camera's skybox, so Cancel turns back on only a
    /// skybox it turned off.
    /// </summary>
    bool DisabledSkybox;

    /// <summary>
    /// Fade state of one object; the arrays are indexed by material slot of its Renderer when the
    /// entry was made.
    /// </summary>
    private class FadedItem
    {
        /// <summary>
        /// Shaders the materials had before the first swap, so later re-fades match Swapping
        /// against the original names.
        /// </summary>
        public Shader[] Shaders;
        public Color[] InitialColours;
        /// <summary>
        /// Time.time when the current leg began; moving it back by a second or more makes the next
        /// Update finish the leg at once.
        /// </summary>
        public float Timestamp;
        /// <summary>
        /// Name of the colour property, per material, that receives the animated alpha.
        /// </summary>
        public string[] AlphaColours;
        /// <summary>
        /// Set by Update when a fade to 0 turns the renderer off, or by UnFadeItem when it turned
        /// on a renderer that was off; Cancel turns the renderer on when this is set.
        /// ObjectDisabled plays the same role for the object's active state.
        /// </summary>
        public bool RendererDisabled;
        public bool ObjectDisabled;

        /// <summary>
        /// Target alpha of the current leg; Initial is the alpha it starts from. Update reads
        /// Amount to choose the end-of-leg action.
        /// </summary>
        public float Amount = 0.1f;
        public float Initial = 1f;
    }
  

    

    void Start()
    {
        
    }

    /// <summary>
    /// Walks the hierarchy depth first, adding each object that has a Renderer; objects without one
    /// are not added but their children are still visited. Nothing checks for duplicates.
    /// </summary>
    public void ExceptAll(GameObject G)
    {
        if (G.GetComponent<Renderer>() != null)
        { 
            Exceptions.Add(G);
        }
        for (int i = 0; i < G.transform.childCount; i++)
        {
            ExceptAll(G.transform.GetChild(i).gameObject);
        }
    }

    public void AddException(GameObject G)
    {
        // Adds every part ShaderHistory.FindParts returns for G, without checking for duplicates.
        GameObject[] Children = ShaderHistory.FindParts(G);
        foreach (GameObject Child in Children)
        { 
            Exceptions.Add(Child);
        }
    }

    public void RemoveException(GameObject G)
    {
        GameObject[] Children = ShaderHistory.FindParts(G);
        foreach (GameObject Child in Children)
        {

            // List.Remove drops only the first occurrence, so a part added twice stays excepted
            // after one removal.
            Exceptions.Remove(Child);
        }
    }

    /// <summary>
    /// Returns an empty string when G has no Identity or is not secondary. For a secondary object
    /// it walks from G up through its parents to the nearest Identity that is not secondary and
    /// returns that object's Name; with no such ancestor, Primary stays G and the result is empty.
    /// </summary>
    private string GetPrimaryID(GameObject G)
    {
        Identity Me = G.GetComponent<Identity>();
        GameObject Primary = G;
        if (Me == null)
        {
            return string.Empty;
        }
        if (Me.Secondary)
        {
            for (Transform P = G.transform ; P != null; P = P.parent)
            {
                Me = P.gameObject.GetComponent<Identity>();
                if (Me != null)
                {
                    if (!Me.Secondary)
                    {
                        break;
                    }
                }
            }
            if (Me != null)
            {
                if (!Me.Secondary)
                {
                    Primary = Me.gameObject;
                }
            }
        }
        if (G == Primary)
        {
            return string.Empty;
        }
        return Me.Name;
    }

    void Update()
    {
        // Reports changes made by public calls since the last frame, before the flag is reset for
        // this frame's own changes.
        if (ActiveListChanged)
        {
            Debug.Log("Fade List Change Detected @ " + Time.time );
            DebugList();
        }
        // Finished items are collected here and removed after the loop, not during the
        // enumeration.
        List<GameObject> PurgeList = new List<GameObject>();
        ActiveListChanged = false;
        foreach (var item in ActiveItems)
        {
            FadedItem Value = null;
            try
            {
                Value = AllItems[item];
            }
            catch
            {
                ActiveItems.Remove(item);
                break;
            }
            float Seconds = Time.time - Value.Timestamp;
            // Each leg lasts one second; once elapsed time reaches it, the end state is applied
            // once.
            if (Seconds >= 1f)
            {
                // A target of exactly 0 hides the object by turning off its renderer and collider
                // instead of leaving it drawn at zero alpha.
                if (Value.Amount == 0)
                {
                    try
                    {
                        if (item.GetComponent<Renderer>() != null)
                        {
                            if (item.GetComponent<Renderer>().enabled)
                            {
                                item.GetComponent<Renderer>().enabled = false;
                                Collider Col = item.GetComponent<Collider>();
                                if (Col != null)
                                {
                                    Col.enabled = false;
                                }
                                AllItems[item].RendererDisabled = true;
                            }
                        }
                    }
                    catch
                    {
                        // A destroyed object makes GetComponent throw; its entry is forgotten
                        // entirely.
                        AllItems.Remove(item);
                        PurgeList.Add(item);
                        ActiveListChanged = true;
                        continue;
                    }
                }
                else if (Value.Amount >= 0.98f)
                {
                    try
                    {
                        // A target of 0.98 or more counts as fully visible, and the object is
                        // handed to ShaderHistory.Remove.
                        ShaderHistory.Remove(item, this, false);
                    }
                    catch (System.Exception)
                    {
                        AllItems.Remove(item);
                        PurgeList.Add(item);
                        ActiveListChanged = true;
                        continue;
                    }
                }
                else
                {
                    try
                    {

                        // Any other target keeps the final alpha on every material; for example
                        // 0.3 leaves a white colour with alpha 0.3.
                        if (item.GetComponent<Renderer>() != null)
                        {
                            for (int i = 0; i < item.GetComponent<Renderer>().materials.Length; i++)
                            {
                                item.GetComponent<Renderer>().materials[i].SetColor(Value.AlphaColours[i], new Color(1f, 1f, 1f, Value.Amount));
                            }
                        }
                    }
                    catch 
                    {
                        AllItems.Remove(item);
                        PurgeList.Add(item);
                        ActiveListChanged = true;
                        continue;
                    }
                }
                // During a cancel, entries that reached 1 leave AllItems, which lets Update detect
                // when the cancel is complete.
                if (Cancelling)
                {
                    if (Value.Amount == 1f)
                    {
                        AllItems.Remove(item);
                    }
                }
                PurgeList.Add(item);
                ActiveListChanged = true;
            }
            else
            {
                // SmoothStep clamps its third argument to 0..1 and eases between the ends: for
                // Initial 1 and Amount 0.1, half a second in gives 0.55 and a quarter second in
                // about 0.86.
                Seconds = Mathf.SmoothStep(Value.Initial, Value.Amount, Seconds);
                try
                {
                    if (item.GetComponent<Renderer>() != null)
                    {
                        for (int i = 0; i < item.GetComponent<Renderer>().materials.Length; i++)
                        {
                            // The colour's RGB is forced to white; only the alpha carries the
                            // fade.
                            item.GetComponent<Renderer>().materials[i].SetColor(Value.AlphaColours[i], new Color(1f, 1f, 1f, Seconds));
                        }
                    }
                }
                catch 
                {
                }
            }

        }
        foreach (var item in PurgeList)
        {
            ActiveItems.Remove(item);
        }
        // A cancel ends once every entry has come back and been removed; the exception list is
        // then emptied.
        if (Cancelling)
        {
            if (AllItems.Count == 0)
            {
                Cancelling = false;
                Exceptions.Clear();                
            }
        }

        if (ActiveListChanged)
        {
            ActiveListChanged = false;
            DebugList();
        }
    }

    private void DebugList()
    {
    }

    




    /// <summary>
    /// Works on each part from ShaderHistory.FindParts in two passes: tracked parts are turned back
    /// on and sent toward 1, then untracked hidden parts are shown and given a fade in.
    /// </summary>
    public void UnFadeItem(GameObject Gx, bool Children = true)
    {

        GameObject[] FadedItems = ShaderHistory.FindParts(Gx);
        foreach (var item in FadedItems)
        {

            if (AllItems.ContainsKey(item))
            {
                if (item.GetComponent<Renderer>() != null)
                {
                    item.GetComponent<Renderer>().enabled = true;
                }
                if (!item.activeSelf)
                {
                    item.SetActive(true);
                }
                Collider Col = item.GetComponent<Collider>();
                if (Col != null)
                {
                    Col.enabled = true;
                }
                // A tracked part not already heading to 1 starts a new leg from its previous
                // target up to 1.
                if (AllItems[item].Amount != 1)
                {
                    AllItems[item].Initial = AllItems[item].Amount;
                    AllItems[item].Amount = 1;
                    // A fade that began this same frame is snapped instead: the timestamp goes a
                    // second back with both ends at 1, so the next Update finishes it at once
                    // through the fully-visible branch.
                    if (AllItems[item].Timestamp == Time.time)
                    {
                        Debug.Log("Reversing Fade On Asset " + Gx.name);
                        AllItems[item].Timestamp = Time.time - 1;
                        AllItems[item].Amount = 1;
                        AllItems[item].Initial = 1;
                    }
                    else
                    {
                        AllItems[item].Timestamp = Time.time;
                        // Initial now holds the old target, which differed from 1, so the part is
                        // queued.
                        if (AllItems[item].Amount != AllItems[item].Initial)
                        {
                            ActiveItems.Add(item);
                            ActiveListChanged = true;
                        }
                    }
                }

            }

            // Tracked parts were already turned on above, so these flags only become true for
            // parts without an entry.
            bool NewlyEnabled = false;
            bool NewlyObject = false;
            bool NewEntry = false;
            if (item.GetComponent<Renderer>() != null)
            {
                if (item.GetComponent<Renderer>().enabled == false)
                {
                    item.GetComponent<Renderer>().enabled = true;
                    NewEntry = true;
                    NewlyEnabled = true;
                }
            }
            if (!item.activeSelf)
            {
                item.SetActive(true);
                NewEntry = true;
                // When the whole object was inactive, only ObjectDisabled is recorded, even if its
                // renderer was also off.
                NewlyEnabled = false;
                NewlyObject = true;
            }

            Collider Col2 = item.GetComponent<Collider>();
            if (Col2 != null)
            {
                Col2.enabled = true;
            }

            // Only a part with a Renderer gets an entry, as FadeItem skips the others.
            if (NewEntry && item.GetComponent<Renderer>() != null)
            {
                // The renderer is enabled by now, so FadeItem makes an ordinary entry; the next
                // lines turn it into a fade from 0 to 1.
                FadeItem(item, 0, Children);
                AllItems[item].Amount = 1f;
                AllItems[item].Initial = 0f;
                AllItems[item].RendererDisabled = NewlyEnabled;
                AllItems[item].ObjectDisabled = NewlyObject;
                // FadeItem turned the collider off again; an object coming back collides at once.
                if (Col2 != null)
                {
                    Col2.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Children is false because FindObjectsOfType already visits every active object; objects
    /// without a Renderer return early inside FadeItem.
    /// </summary>
    public void AllBut(bool DisableSky = true)
    {
        GameObject[] GO = GameObject.FindObjectsOfType<GameObject>();
        foreach (var item in GO)
        {
            if (Exceptions.Contains(item))
            {
                continue;
            }
            if (item.layer == SafeLayer)
            {
                continue;
            }
            if (item.GetComponent<Light>() != null)
            {
                continue;
            }
            FadeItem(item, DefaultAlpha, false);
        }
        if (DisableSky)
        {
            Skybox Sky = Camera.main.GetComponent<Skybox>();
            if (Sky != null)
            {
                DisabledSkybox = true;
                Sky.enabled = false;
            }
        }

        
         
    }

    /// <summary>
    /// Every entry starts a one-second leg from its last target back to 1; entries already at 1 get
    /// a constant leg.
    /// </summary>
    public void Cancel()
    {
        foreach (var item in AllItems)
        {
           
            try
            {
                if (AllItems[item.Key].Amount != 1f)
                {
                    AllItems[item.Key].Initial = AllItems[item.Key].Amount;
                    AllItems[item.Key].Amount = 1;
                }

                AllItems[item.Key].Timestamp = Time.time;



                if (item.Key.GetComponent<Renderer>() != null)
                {
                    // The renderer and active state are restored only where the flags show this
                    // system changed them.
                    if (item.Value.RendererDisabled)
                    {
                        item.Key.GetComponent<Renderer>().enabled = true;
                    }
                }
                if (!item.Key.activeSelf)
                {
                    if (item.Value.ObjectDisabled)
                    {
                        item.Key.SetActive(true);
                    }
                }
                Collider Col = item.Key.GetComponent<Collider>();
                if (Col != null)
                {
                    Col.enabled = true;
                }
                // Every entry is queued so Update reaches each one and, with Cancelling set,
                // removes those ending at 1.
                ActiveItems.Add(item.Key);
                ActiveListChanged = true;
            }
            catch 
            {
                // An entry that fails here, such as a destroyed object, still goes to Update,
                // which drops it, so the cancel can finish.
                ActiveItems.Add(item.Key);
            }      
            
        }

        if (DisabledSkybox)
        {
            Skybox Sky = Camera.main.GetComponent<Skybox>();
            if (Sky != null)
            {
                Sky.enabled = true;
            }
            DisabledSkybox = false;
        }
        Cancelling = true;
    }

    /// <summary>
    /// Backdates each queued leg by two seconds so the next Update skips the rest of the animation
    /// and applies every end state.
    /// </summary>
    public void Commit()
    {
        foreach (var item in ActiveItems)
        {
            AllItems[item].Timestamp = Time.time - 2;
        }
    }

    /// <summary>
    /// Objects without a Renderer return at once, and their children are not visited. Any fade
    /// turns the object's collider off.
    /// </summary>
    public void FadeItem(GameObject G, float Amount, bool Children = true)
    {

        Renderer Ren = G.GetComponent<Renderer>();
        if (Ren == null)
        {
            return;
        }


        Collider Col = G.GetComponent<Collider>();
        if (Col != null)
        {
            Col.enabled = false;
        }

        
        if (AllItems.ContainsKey(G))
        {
            // An entry whose last target was 1 has its shaders swapped again, chosen by the
            // original names recorded at creation; the alpha property names from creation are
            // reused.
            if (AllItems[G].Amount == 1)
            {
                AllItems[G].Timestamp = Time.time;
                AllItems[G].Initial = AllItems[G].Amount;
                AllItems[G].Amount = Amount;
                if (!ActiveItems.Contains(G))
                {
                    ActiveItems.Add(G);
                    ActiveListChanged = true;
                }
                Renderer Ren2 = G.GetComponent<Renderer>();
                if (Ren2 != null)
                {
                    for (int i = 0; i < Ren2.materials.Length; i++)
                    {
                        bool Specific = false;
                        foreach (var item in Swapping)
                        {
                            if (item.OriginalShaderName == AllItems[G].Shaders[i].name)
                            {
                                ShaderHistory.AssignShader(G, item.TargetShader, this);
                                Specific = true;
                                break;
                            }
                        }
                        if (!Specific)
                        {
                            ShaderHistory.AssignShader(G, DefaultShader, this);
                        }  
                    }
                }                
            }
            else if (AllItems[G].Amount != Amount)
            {
                

                // An entry that ended at 0 had its renderer turned off by Update; it is turned on
                // so the new target can show.
                Renderer Ren2 = G.GetComponent<Renderer>();
                if ((Ren2 != null) && (!Ren2.enabled))
                {
                    Ren2.enabled = true;
                }


                AllItems[G].Timestamp = Time.time;
                // The new leg starts from the previous target, not from the alpha shown
                // mid-animation.
                AllItems[G].Initial = AllItems[G].Amount;
                AllItems[G].Amount = Amount;
                if (!ActiveItems.Contains(G))
                {
                    ActiveItems.Add(G);
                    ActiveListChanged = true;
                }
            }

            if (Children)
            {
                // Parts are faded with Children false, so each is handled once with no further
                // descent.
                GameObject[] Children2 = ShaderHistory.FindParts(G);
                foreach (var item in Children2)
                {

                    FadeItem(item, Amount, false);
                }
            }
            return;
        }
        else
        {
            FadedItem Values = new FadedItem();
            Values.Amount = Amount;
            Values.Timestamp = Time.time;
            Values.Initial = 1f;
            

            Renderer Ren2 = G.GetComponent<Renderer>();
            if (Ren2 != null)
            {
                if (!Ren2.enabled)
                { 
                    // A renderer that was off starts at alpha 0, so the object fades in rather
                    // than appearing at once.
                    Values.Initial = 0f;
                    Ren2.enabled = true;
                }
                Values.AlphaColours = new string[Ren2.materials.Length];
                Values.Shaders = new Shader[Ren2.materials.Length];
                for (int i = 0; i < Ren2.materials.Length; i++)
                {
                    // Shaders are recorded before any swap so the originals survive for later
                    // matching.
                    Values.Shaders[i] = Ren2.materials[i].shader;
                }

                for (int i = 0; i < Ren2.materials.Length; i++)
                {

                    bool Specific = false;
                    foreach (var item in Swapping)
                    {
                        if (item.OriginalShaderName == Values.Shaders[i].name)
                        {
                            ShaderHistory.AssignShader(G, item.TargetShader, this);
                            Values.AlphaColours[i] = item.AlphaColour;
                            Specific = true;
                            break;
                        }
                    }
                    if (!Specific)
                    {
                        ShaderHistory.AssignShader(G, DefaultShader, this);
                        Values.AlphaColours[i] = DefaultAlphaColour;
                    }
                }
            }

            AllItems.Add(G, Values);
            ActiveItems.Add(G);
            ActiveListChanged = true;

            if (Children)
            {
                GameObject[] Children2 = ShaderHistory.FindParts(G);
                foreach (var item in Children2)
                {
                    
                    FadeItem(item, Amount, false);
                }
            }

            // Only the first occurrence of G is removed from the exceptions.
            for (int i = 0; i < Exceptions.Count; i++)
            {
                if (Exceptions[i] == G)
                {
                    Exceptions.Remove(G);
                    break;
                }
            }
        }
    }
}


/// <summary>
/// Serializable so Swapping can be edited in the Inspector; each rule pairs a shader name with a
/// replacement and the colour property that takes the alpha.
/// </summary>
[System.Serializable]
public class ShaderSwap
{
    public string OriginalShaderName;
    public Shader TargetShader;
    public string AlphaColour;
}
