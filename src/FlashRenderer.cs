/*
 * Briefly tints an object's emission colour to show hits, and can switch it to a fixed infrared
 * tint. Awake gathers one material per renderer, and SetMaterials stores each material's starting
 * emission colour. Flash picks a colour and turns it on, then Update alternates off and on phases
 * of FLASH_DURATION until the count runs out. FlashColor is the only path that applies or restores
 * flash colours, and SetInFraredColor clears all flash state so no pending phase resumes after
 * infrared ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class FlashRenderer : MonoBehaviour 
{	
	public List<MeshRenderer> meshRenderers;
	public List<SkinnedMeshRenderer> skinnedMeshRenderers;

	Material[] mats;
	Color[] orgColors;
    private bool flashColorApplied;
    private bool flashRepeat;
    private Color flashColor;
	float flashTime;
    float flashIntervalTime;
    int flashCount = 0;
    bool isInfrared = false;

    private Color flashYellowColor = Color.yellow * Mathf.LinearToGammaSpace (0.2f);
    private Color flashRedColor = Color.red;
    private Color flashWhiteColor = Color.white * Mathf.LinearToGammaSpace (0.5f);
    private Color infraredColor = new Color (0.0f, 0.72f, 0.1f);
    private float FLASH_DURATION = 0.1f;

    void Awake () {
		
		// Lists filled in the Inspector win; otherwise this object's own MeshRenderer is tried,
		// then every MeshRenderer below it.
		if (meshRenderers.Count == 0) {
			MeshRenderer meshRenderer = GetComponent<MeshRenderer> ();
			if (meshRenderer != null) {
				meshRenderers.Add (meshRenderer);
			}
		}
		
		if (meshRenderers.Count == 0) {
			MeshRenderer[] meshRendererList = GetComponentsInChildren<MeshRenderer> ();
			if (meshRendererList.Length > 0) {
				meshRenderers = new List<MeshRenderer> (meshRendererList);
			}
		}
		
		// Mesh renderers take precedence: skinned ones are used only when no mesh renderer was
		// found, and only the first material of each renderer is tinted.
		if (meshRenderers.Count > 0) 
		{
			Material[] materials = new Material[meshRenderers.Count];
			for (int i = 0; i < materials.Length; ++i) {
				materials [i] = meshRenderers [i].materials[0];
			}
		
			SetMaterials (materials);
		
		} 
		else if (skinnedMeshRenderers != null && skinnedMeshRenderers.Count > 0) 
		{
			Material[] materials = new Material[skinnedMeshRenderers.Count];
			for (int i = 0; i < materials.Length; ++i) {
				materials [i] = skinnedMeshRenderers [i].materials[0];
			}

			SetMaterials (materials);
		} 
	}

	public void SetMaterials(Material[] materials)
	{
		mats  = materials;

		// Materials without an emission property keep the default colour in their slot, which
		// keeps orgColors indexed the same as mats.
		orgColors = new Color[materials.Length];

		for (int i = 0; i < mats.Length; i++) {
			if (mats [i].HasProperty ("_EmissionColor")) {
				orgColors [i] = mats [i].GetColor ("_EmissionColor");
			}
		}
	}
	
	public Renderer GetFirstRenderer()
	{
		if (meshRenderers != null && meshRenderers.Count > 0) {
			return meshRenderers[0];
		}
		
		if (skinnedMeshRenderers != null && skinnedMeshRenderers.Count > 0) {	
			return skinnedMeshRenderers[0];
		}
		
		return null; 
	}


    public void Flash(int count, bool hit) 
	{
        Flash(count, hit, false);
	}

	/// <summary>
	/// hit with severeHit gives red, hit alone a dimmed yellow, and no hit a dimmed white. A count
	/// of 0 or less still shows one flash, since the count is only checked after the first off
	/// phase.
	/// </summary>
	public void Flash(int count, bool hit, bool severeHit) 
	{
		flashCount = count;
	
		if (hit) {
			if (severeHit) {
				flashColor = flashRedColor;
			}
			else {
				flashColor = flashYellowColor;
			}
		}
		else {
			flashColor = flashWhiteColor;
		}

        FlashColor(true);
    }

    // Update is called once per frame
    void Update () {

        if (isInfrared)
            return;

        // Example with count 3: on 0.1 s, off 0.1 s, on, off, on, then off with the count at 0,
        // giving three flashes over about 0.5 s.
        if (flashColorApplied)
        {
            flashTime -= Time.deltaTime;
            if (flashTime <= 0.0f)
            {
                FlashColor(false);
                flashCount--;
                if (flashCount > 0)
                {
                    flashIntervalTime = FLASH_DURATION;
                    flashRepeat = true;
                }
            }
        }
        else if (flashRepeat)
        {
            flashIntervalTime -= Time.deltaTime;
            if(flashIntervalTime <= 0.0f)
            {
                flashRepeat = false;
                FlashColor(true);
            }
        }
    }

    void FlashColor(bool flashOn)
    {
        // Infrared view owns the emission color, so no flash is drawn over it.
        if (mats == null || isInfrared)
        {
            return;
        }

        for (int i = 0; i < mats.Length; i++)
        {
            if (mats[i].HasProperty("_EmissionColor"))
            {
                mats[i].SetColor("_EmissionColor", flashOn ? flashColor : orgColors[i]);
            }
        }

        // flashTime is reset when turning off as well as on, but Update only counts it down while
        // the flash is applied.
        flashTime = FLASH_DURATION;
        flashColorApplied = flashOn;
    }

	public void HideRenderer()
	{
		if (skinnedMeshRenderers != null) {
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
				skinnedMeshRenderer.enabled = false;
			}	
		}
		
		if (meshRenderers != null) {
			foreach (MeshRenderer meshRenderer in meshRenderers) {
				meshRenderer.enabled = false;
			}	
		}
	}

	public void ShowRenderer()
	{
		if (skinnedMeshRenderers != null) {
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
				skinnedMeshRenderer.enabled = true;
			}	
		}
		
		if (meshRenderers != null) {
			foreach (MeshRenderer meshRenderer in meshRenderers) {
				meshRenderer.enabled = true;
			}	
		}
	}

    public void SetInFraredColor(bool infrared)
    {
        // Flash state is cleared first so that, once infrared is switched off, the restored
        // colours are not overwritten by a leftover phase.
        flashColorApplied = false;
        flashRepeat = false;
        flashCount = 0;
        isInfrared = infrared;
        if (mats == null)
        {
            return;
        }

        for (int i = 0; i < mats.Length; i++)
        {
            Material mat = mats[i];
            if (infrared)
            {
                mat.SetColor("_EmissionColor", infraredColor);
            }
            else
            {
                mat.SetColor("_EmissionColor", orgColors[i]);
            }
        }
    }
}
