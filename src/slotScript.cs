/*
 * Runs a three-reel slot mini-game whose reels scroll by shifting each reel material's main
 * texture offset. startSpin passes a series of gates, counts spins and starts the spin coroutine,
 * which moves reelState from wind-up to free spin to stopping. Update then halts the reels one at
 * a time and, once all three are stopped, compares offsets once to award stars or, from the fifth
 * spin, report a loss. Start hides the reels and texts, and removes the component when three stars
 * are already collected or nwUI.hasRecorded is set.
 */
using UnityEngine;
using System.Collections;

public class slotScript : MonoBehaviour {
	
	public GameObject[] reels = new GameObject[3];
	GameObject reelsHolder;
	
	Vector2[] reelsOffset = new Vector2[3];
	
	float speed = -1f;
	float[] extraSpeed = new float[3];
	
	public ParticleSystem casinoParticles;
	
	public nwGUI nwUI;
	
	float stoppedTime = 0.10f;
	
	public AudioClip reelLoopSound;
	public AudioClip reelStopSound;
	public AudioClip winSound;
	
	public AudioSource a,b;

	
	public GameObject casinoTexts;
	public UILabel bigText;
	
	
	bool alreadyDiscovered = false;
	
	nwMAIN mainScript;
	int stoppedReels=0;
	
	bool canPlay = true;
	
	bool wincheck = false;
	
	int spinID = 0;
	
	public GameObject smallText;
	
	public Animation anim;
	
	void Start () {
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		if(mainScript == null)
			Destroy(this);
		
		for(int q = 0; q<3; q++)
			reels[q].SetActive(false);
		casinoTexts.gameObject.SetActive(false);
		noSpinsLeft.gameObject.SetActive(false);
		// A saved flag switches bigText to the repeat-visit caption.
		alreadyDiscovered = PlayerPrefs.GetInt("casinoDiscovered",0) > 0 ? true:false;
		
		if(alreadyDiscovered)
			bigText.text = "miniGame";
		
		
		if(mainScript.starsCollected == 3 || nwUI.hasRecorded)
			Destroy(this);
		
		
	}
	
	void jackpotAchievement(){
		nwUI.nwSocial.ReportProgress("jackpot",100, delegate (bool result) {
		});
	}
	
	
	bool won = true;
	void Update () {	
	
		if(stoppedReels >= 3)
		{
			b.Stop();
			
			spinning = false;
			
			if(!wincheck)
			{
				won = true;
				wincheck = true;
		
				// A win needs each reel's offset within 0.1 of reel 0's: 0.2, 0.25 and 0.15 win,
				// while 0.2 against 0.4 loses.
				float offs = reels[0].renderer.material.GetTextureOffset("_MainTex").y;
				for(int q=1; q<3; q++)
				{
					if(Mathf.Abs(reels[q].renderer.material.GetTextureOffset("_MainTex").y - offs) > .1f)
						won = false;
				}
				
				if(won)
				{
					casinoParticles.Emit(100);
					bigText.text = "You Won!" ;
					bigText.alpha = 1;
					
					
					anim.Play();
					
					smallText.SetActive(false);
					
					a.clip = winSound;
					a.Play();
					
					
					nwUI.showAllStars();
					
					canPlay = false;
					
					Invoke("jackpotAchievement",1);
				}
				else
				{
					// A loss only ends play from the fifth spin on; after that, startSpin shows
					// the no-spins notice.
					if(spinID > 4)
					{
						nwUI.casinoLose();
					bigText.text = string.Empty;
					
					spinsExhausted = true;
					}
				}
			}
			return;
		}
		
		// Clearing wincheck while reels move lets the next full stop run the check once.
		wincheck = false;
		
		// Stopped reels keep their last offset because the loop starts at stoppedReels.
		for(int q=stoppedReels; q<3;q++)
		{
			
			// The offset wraps at 0.5; C# % keeps the sign, so during the reverse wind-up it stays
			// between -0.5 and 0.
			reelsOffset[q].y = (reelsOffset[q].y + Time.deltaTime * speed * extraSpeed[q] * 2) % .5f;
			
			// In the stopping state, the next reel stops within 0.05 past a multiple of 0.2;
			// resetting stoppedTime keeps stops at least 0.2 s apart.
			if(reelState == 2 && reelsOffset[stoppedReels].y % .2f <= .05f && Time.time - stoppedTime >= .2f){
				
				stoppedTime = Time.time;
				stoppedReels ++;
				
				a.clip = reelStopSound;
				a.Play();
				
			}
			
			reels[q].renderer.material.SetTextureOffset("_MainTex",reelsOffset[q]);
			
		}
	}
	public UITweener noSpinsLeft;
	bool spinsExhausted = false;
	
	public nwSimpleFadeIn fadeout;
	
	public GameObject pefectRun;
	
	public void startSpin(){
		
		// The notice replays but does not return, so the gates below still apply.
		if(spinsExhausted)
		{
			noSpinsLeft.gameObject.SetActive(true);
			noSpinsLeft.Reset();
			noSpinsLeft.enabled = true;
			noSpinsLeft.Play();
		}
		
		if(!canPlay)
			return;
		
		// Spinning needs the level sequence done, 3 s since finishing and fewer than three win
		// stars.
		if(!nwUI.levelSeqDone || Time.time - nwUI.finishTime < 3 || nwUI.winStarsCollected >=3 )
			return;
		
		
		PlayerPrefs.SetInt("casinoDiscovered",1);
		
		if(spinning)
			return;
		
		spinning = true;
		
		casinoTexts.gameObject.SetActive(true);
		pefectRun.gameObject.SetActive(false);
		spinID++;
		// The fifth spin enables the fade-out; calls after it return before the reels start.
		if(spinID == 5)
		{
			fadeout.enabled = true;
		}
		
		if(spinID > 5)
			return;
		
		
		
		for(int q = 0; q<3; q++)
			reels[q].SetActive(true);
		
		StopCoroutine("spin");
		// Cancels a pending hideReels from the last spin so the new spin stays visible.
		CancelInvoke("hideReels");
		StartCoroutine(spin());
	}
	
	bool spinning = false;
	
	int reelState = 0;
	
	IEnumerator spin(){
		
		b.clip = reelLoopSound;
		b.Play();
		
		//start spinning
		for(int w = 0; w<3; w++)
			extraSpeed[w] = 1 + w / 3f;
		
		// During the 0.3 s wind-up, the reels run backward at a quarter speed, scaled by 1, 1.33
		// and 1.67.
		speed = -.25f;
		reelState = 0;
		stoppedReels = 0;
		
		yield return new WaitForSeconds(.3f);
		
		for(int w = 0; w<3; w++)
			extraSpeed[w] = Random.Range(1f,3f);
		reelState = 1;
		
		speed = 1;
		
		yield return new WaitForSeconds(2);
		// After 2 s at random 1-3x speeds, Update may start stopping the reels, which hide 2 s
		// later.
		reelState = 2;
		
		speed = 1;
		
		
		//stop
		Invoke("hideReels",2f);
		
	}
	
	void hideReels()
	{
		for(int q = 0; q<3; q++)
			reels[q].SetActive(false);
	}
}
