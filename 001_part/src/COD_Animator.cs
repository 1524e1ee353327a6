using UnityEngine;

[System.Serializable]

public class KatAnim{
	public bool repeating;
	public Texture2D[] frames;
	
}



[System.Serializable]
public class COD_Animator : MonoBehaviour {
	
	
	//Animation variables
	public KatAnim[] animations;
	
	public string animID;
	private KatAnim currentAnim;
	private int currentFrame;
	private float rate; //Time in between each frame
	public int fps; //Frames per second
	private float frameTimer;
	
	//Variables for pausing animations and stopping animations
	public bool paused;
	public bool frozen; //Freeze all animations
	private int prevFrame;
	private KatAnim prevAnim;
	private float prevRate;
	private string prevID;
	
	
	//The material that drives the animation, this must be applied to the katapult's mesh
	public Material katMat;
	
	//Animations for the katapult
	public virtual void  Walk (){
		currentAnim = animations[0];
		currentFrame = 0;
		rate = 1.0f/fps;
		animID = "Walk";
	}
	
	public virtual void  Jump ( float time ){
		currentAnim = animations[2];
		currentFrame = 0;
		// Spreads the given duration over seven frames, e.g. time 1.4 gives 0.2 seconds per frame.
		rate = time/7; //There are 7 frames to the jump, 1 frame for each section of Katapult's arm 0, 1, 2, 3, 4, 5, and 6
		animID = "Jump";
	}
	
	public virtual void  Fall ( float time ){
		currentAnim = animations[3];
		currentFrame = 0;
		// Same idea over ten fall frames, e.g. time 2.0 gives 0.2 seconds each.
		rate = time/10;
		
		animID = "Fall";
	}
	
	public virtual void  Mount (){
		currentAnim = animations[4];
		currentFrame = 0;
		rate = 1.0f/fps;
		
		animID = "Mount";
	}
	
	public virtual void  Dismount (){
		currentAnim = animations[6];
		currentFrame = 0;
		rate = 1.0f/fps;
		
		animID = "Dismount";
	}
	
	public virtual void  Climb (){
		currentAnim = animations[5];
		currentFrame = 0;
		rate = 1.5f/fps;
		
		animID = "Climb";
	}
	
	public virtual void  Button (){
		currentAnim = animations[7];
		currentFrame = 0;
		rate = 1.0f/fps;
		
		animID = "Button";
	}
	
	public virtual void  Freefall (){
		currentAnim = animations[8];
		currentFrame = 0;
		rate = 1.0f/fps;
		
		animID = "Freefall";
	}
	
	public virtual void  Land (){
		currentAnim = animations[9];
		currentFrame = 0;
		rate = 1.0f/fps;
		
		animID = "Landing";
	}
	
	public virtual void  Swim (){
		currentAnim = animations[10];
		currentFrame = 0;
		rate = 1.5f/fps;
		
		animID = "Swim";
	}
	
	
	//Pause the current animation, used for when an animation needs to pause then continue (swimming animation)
	public virtual void  Pause (){
		// Only snapshot a real animation, so pausing before any animation leaves no resume target
		// and Unpause keeps Idle.
		if(currentAnim != null)
		{
			prevFrame = currentFrame;
			prevAnim = currentAnim;
			prevRate = rate;
			prevID = animID;
		}
		
		currentAnim = animations[1];
		currentFrame = 0;
		// Idle plays at half speed, e.g. fps 10 gives 0.2 seconds per frame.
		rate = 2.0f/fps;
		
		animID = "Idle";
		paused = true;
	}
	
	public virtual void  Unpause (){
		if(prevAnim != null)
		{
			currentAnim = prevAnim;
			currentFrame = prevFrame;
			rate = prevRate;
			animID = prevID;
		}
		
		
		
		paused = false;
	}
	
	
	public virtual void  Update (){
		
		
		frameTimer += Time.deltaTime;
		// The timer keeps growing while frozen, so the first frame after unfreezing shows at once.
		if( frameTimer > rate && !frozen && currentAnim != null){
			
			Animate();
			frameTimer = 0;
		}
		
		
		
		
		
		
	}
	
	//Handles logic for animating the katapult and storing the current frame
	public virtual void  Animate (){
		
		// Show the frame before advancing, so frame 0 appears on the first tick after a switch.
		katMat.mainTexture = currentAnim.frames[currentFrame];
		
		// True on the last frame; repeating clips wrap to 0, others hold the last texture.
		if(currentFrame > currentAnim.frames.Length-2){
			if(currentAnim.repeating){
				currentFrame = 0;
			}
			else{
				return;
			}
			
		}
		else{
			currentFrame++;
		}
		
		
	}
	
}
