/*
 * Shows and animates a drill assembled from three part groups (base, amp and screw), each group
 * being an array of model variants of which only one is meant to be active at a time. Awake sorts
 * the attached audio sources into a drill sound and an explosion sound, collects every particle
 * system under the DrillObjects child, and sets the normal boost state. SetRunDrill and
 * SetStopDrill then switch tweens, sounds, particles and screw effects on and off together, and
 * SetBoostEffect changes how fast the amp and screw mounts spin.
 */
using UnityEngine;
using Assets.Scripts.Util;
using System.Collections.Generic;

public class DrillController : MonoBehaviour {
	public Transform basePartsPos;
	public Transform ampPartsPos;
	public Transform screwPartsPos;
	
	public GameObject[] baseParts;
	public GameObject[] ampParts;
	public GameObject[] screwParts;

	/// <summary>
	/// The audio source whose clip name contains GroundDrill; Awake takes the last one found.
	/// </summary>
	private AudioSource drillSound;
	/// <summary>
	/// Awake assigns every audio source whose clip name lacks GroundDrill here, so with several
	/// such sources the last one wins.
	/// </summary>
	private AudioSource explotionSound;

	public GameObject boostEffect;

	private List<ParticleSystem> particles = new List<ParticleSystem>();
	
	void Awake()		
	{
		AudioSource[] drillAudios = GetComponents<AudioSource>();
		for(int i = 0; i < drillAudios.Length; i++) {
			if( drillAudios[i].clip.name.Contains("GroundDrill") )
				drillSound = drillAudios[i];
			else
				explotionSound = drillAudios[i];
		}

		// Sets the normal rotation durations and hides the boost effect before anything else runs.
		SetBoostEffect(false);

		// find all particles from drill
		if(particles.Count == 0)
			FMUtil.GetAllChilds<ParticleSystem>(ref particles, this.gameObject.transform.Find("DrillObjects").gameObject);
	}
	
	public void PlayExplotionSound()
	{
		explotionSound.Play();
	}
	
	public void SetStopDrill() {
		// The false isAllChild argument limits this to tweeners on the DrillObjects object itself,
		// while the screw mount below is stopped together with all its children.
		UIHelper.AllEnableTweener(this.gameObject.transform.Find("DrillObjects").gameObject, false, false);
		
		UIHelper.AllEnableTweener(screwPartsPos.gameObject, false, true);

		for(int i = 0; i < screwParts.Length; i++)
		{
			if(screwParts[i].transform.Find("Effect") != null)
				screwParts[i].transform.Find("Effect").gameObject.SetActive(false);
		}
		if(null != drillSound)
			drillSound.Stop();
		if(null != explotionSound)
			explotionSound.Stop();

		for(int i = 0; i < particles.Count; i++)
			particles[i].gameObject.SetActive(false);
	}
	
	public void SetRunDrill(bool isRunParticle = true) {
		// Enables and rewinds every tweener in the whole drill tree, so each animation restarts
		// from its beginning.
		UIHelper.AllEnableTweener(this.gameObject, true, true);

		if(null != drillSound)
			drillSound.Play();
		if(null != explotionSound)
			explotionSound.Play();

		// With isRunParticle false, sounds and tweens restart but particles and screw effects keep
		// their current state.
		if(isRunParticle)
		{
			for(int i = 0; i < particles.Count; i++)
				particles[i].gameObject.SetActive(true);
			
			for(int i = 0; i < screwParts.Length; i++)
			{
				if(screwParts[i].transform.Find("Effect") != null)
					screwParts[i].transform.Find("Effect").gameObject.SetActive(true);
			}
		}
	}
	
	public void SetDrillObject() {
		
		// disable all drill parts
		for(int i = 0; i < baseParts.Length; i++)
			baseParts[i].SetActive(false);
		for(int i = 0; i < ampParts.Length; i++)
			ampParts[i].SetActive(false);
		for(int i = 0; i < screwParts.Length; i++)
			screwParts[i].SetActive(false);
		
		// get equip drill parts from main user info		
		baseParts[Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Base)].SetActive(true);
		ampParts[Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Amp)].SetActive(true);
		screwParts[Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Screw)].SetActive(true);
	}

	public void DebugSetDrillObject(int drillIndex)
	{
		// Uses a single index for all three groups, so each array needs at least drillIndex + 1
		// entries for every group to show a part.
		for(int i = 0; i < baseParts.Length; i++)
            baseParts[i].SetActive(i == drillIndex);
		for(int i = 0; i < ampParts.Length; i++)
			ampParts[i].SetActive(i == drillIndex);
		for(int i = 0; i < screwParts.Length; i++)
			screwParts[i].SetActive(i == drillIndex);

    }

    public void SetBoostEffect(bool isBoost)
    {
        boostEffect.SetActive(isBoost);
		
		// A shorter tween duration means a faster spin, for example the amp goes from 15 s to 1 s
		// per turn and the screw from 2 s to 0.5 s, four times faster.
		this.ampPartsPos.GetComponent<TweenRotation>().duration = isBoost ? 1.0f : 15.0f;
		this.screwPartsPos.GetComponent<TweenRotation>().duration = isBoost ? 0.5f : 2.0f;
    }
}
