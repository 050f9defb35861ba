using UnityEngine;
using System.Collections.Generic;

public class AnimationDriver : MonoBehaviour {

	public Transform UpperTransform;
	List<AnimationState>MotionAnimations = new List<AnimationState>();
	List<AnimationState>ActionAnimations = new List<AnimationState>();
	public float BlendTime = 0.25f;

	public string[] MotionNames;
	public string[] ActionNames;
	private string CurrentAction = "";

	void Start (){
		Animation anim = GetComponent<Animation>();

		//let animation culling keep the lower body active
		GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnUserBounds;
		
		//fill out MotionAnimations and ActionAnimations lists
		foreach(string n in MotionNames){
			AnimationState state = anim[n];
			if( state == null ){
				continue;
			}
			state.layer=1;
			MotionAnimations.Add(state);
		}
		GetComponent<Animation>().SyncLayer(1);
		
		foreach(string n in ActionNames){
			AnimationState state = anim[n];
			if( state == null ){
				continue;
			}
			state.layer=2;
			if(UpperTransform != null){
				state.AddMixingTransform(UpperTransform,true);
			}
			ActionAnimations.Add(state);
		}
	}
	
	void LateUpdate (){  }

	public void BlendMotion(string animName){

		//for each animation in the Motion list, blend it in or out
		foreach(AnimationState state in MotionAnimations){
			if(state.name == animName){
				GetComponent<Animation>().Blend(state.name, 1, BlendTime);
			}else{
				GetComponent<Animation>().Blend(state.name, 0, BlendTime);
			}
		}
	}

	public void BlendAction(string animName){
		CurrentAction = animName;

		//for each animation in the Action list, blend it in or out
		foreach(AnimationState state in ActionAnimations){
			if(state.name == animName){
				GetComponent<Animation>().Blend(state.name, 1, BlendTime);
			}else{
				GetComponent<Animation>().Blend(state.name, 0, BlendTime);
			}
		}
	}

	public bool HasAction(){
		//if no action name set, return fase
		if(CurrentAction == ""){
			return false;
		}
		
		//if stored animation data is empty, return false
		if(GetComponent<Animation>()[CurrentAction] == null){
			return false;
		}
		
		//if none of the false conditions are true, return true
		return true;
	}

	public bool IsAnimationDone(){
		
		//return true if the animation is done, false otherwise
		AnimationState stateInfo = GetComponent<Animation>()[CurrentAction];
		if(stateInfo == null){
			return false;
		}

		if(stateInfo.normalizedTime >= 1.0f){
			return true;
		}
		return false;
	}
}
