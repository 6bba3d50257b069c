using UnityEngine;
using System;

public class BodyBase : ZPooledGameObject
{
	public eGender m_Type;
	[NonSerialized]	public GameObject  m_pPrefab	= null;

	public class Pool : ZPool
	{
		public CharacterType m_CharacterType;

		public Pool(GameObject prefab, Transform tParent, int PrebuildOverride = 0, CharacterType characterType = CharacterType.None) 
			: base(prefab, tParent, PrebuildOverride, true)
		{
			m_CharacterType = characterType;
		}

		protected override void SetupCreated(ZPooledGameObject pNewlyCreated)
		{
			var body = (BodyBase)pNewlyCreated;

			// Damn weird/unintuitive bidirectional object construction funkness, so can't just have a pointer in the ctor
			//	(because the base class object is done being built by the time we get a base class ref to it)
			if(body != null)
				body.m_pPrefab = m_prefab;
		}
	}

	public void Anchor(Transform tAnchor)
	{
		transform.parent = tAnchor;
		AIUtils.ResetLocal(transform);
		// The whole hierarchy takes the anchor's layer, so any camera that draws the anchor also
		// draws the body.
		NGUITools.SetLayer(gameObject, tAnchor.gameObject.layer);
	}

	override public void activate()
	{
		base.activate();

		// Animator culling mode back on (we set it to just based on the renderer being on or off)
		var pAnimator = GetComponent<Animator>();
		if(pAnimator != null)
		{
			pAnimator.cullingMode	= AnimatorCullingMode.AlwaysAnimate;
			pAnimator.enabled = true;
		}

		var arrSkinnedMeshs = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int nSkinMesh = 0; nSkinMesh < arrSkinnedMeshs.Length; ++nSkinMesh)
		{
			arrSkinnedMeshs[nSkinMesh].updateWhenOffscreen = true;
			arrSkinnedMeshs[nSkinMesh].enabled = true;
		}

		var pActor = GetComponent<Actor> ();
		if (pActor != null) {
			pActor.enabled = true;
		}

		var pMouthFlapDriver = GetComponent<MouthFlapDriver> ();
		if (pMouthFlapDriver != null) {
			// Activating a body leaves this turned off, as returning one does; nothing in this
			// class turns it on.
			pMouthFlapDriver.enabled = false;
		}

		var pMecanimEventEmitter = GetComponent<MecanimEventEmitter> ();
		if (pMecanimEventEmitter != null) {
			pMecanimEventEmitter.enabled = true;
		}

		var pSkinColorModifier = GetComponent<SkinColorModifier> ();
		if (pSkinColorModifier != null) {
			pSkinColorModifier.enabled = true;
		}

		var pCameraShakeEventRaiser = GetComponent<CameraShakeEventRaiser> ();
		if (pCameraShakeEventRaiser != null) {
			pCameraShakeEventRaiser.enabled = true;
		}
	}

	override public void deactivate()
	{
		var pActor	= GetComponent<Actor>();
		pActor.RemoveHeadsAndProps();
		pActor.ResetControllerAndEvents();
		transform.parent = pool.m_tParent;
		// The body goes back under the pool's parent and sits far off-screen while it waits to be
		// reused.
		transform.localPosition = new Vector3(10000.0f, 10000.0f, 0.0f);


		// Get the animator off so it stops calcing the skeleton update, then turn all the skin meshes off so they don't draw
		var pAnimator = GetComponent<Animator>();
		if(pAnimator != null)
		{
			pAnimator.cullingMode	= AnimatorCullingMode.CullUpdateTransforms;
			pAnimator.applyRootMotion = false;
			pAnimator.enabled = false;
		}


		var arrSkinnedMeshs = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int nSkinMesh = 0; nSkinMesh < arrSkinnedMeshs.Length; ++nSkinMesh)
		{
			arrSkinnedMeshs[nSkinMesh].updateWhenOffscreen = false;
			arrSkinnedMeshs[nSkinMesh].enabled = false;
		}

		// Add to available
		pool.AddAvailable(this);
		pooledObjectActive	= false;

		var pActor1 = GetComponent<Actor> ();
		if (pActor1 != null) {
			pActor1.enabled = false;
		}

		var pMouthFlapDriver = GetComponent<MouthFlapDriver> ();
		if (pMouthFlapDriver != null) {
			pMouthFlapDriver.enabled = false;
		}

		var pMecanimEventEmitter = GetComponent<MecanimEventEmitter> ();
		if (pMecanimEventEmitter != null) {
			pMecanimEventEmitter.enabled = false;
		}

		var pCameraShakeEventRaiser = GetComponent<CameraShakeEventRaiser> ();
		if (pCameraShakeEventRaiser != null) {
			pCameraShakeEventRaiser.enabled = false;
		}
		// This runs last, after the animator and components are disabled.
		pActor.ResetRootJoint ();
	}
}
