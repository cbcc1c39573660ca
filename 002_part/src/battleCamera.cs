/*
 * Moves the main battle camera each frame from the fight state machine. Outside fighting or during
 * camera animations it only resets its goal; otherwise it sets field of view, records the origin
 * and battlefield center at fight start, aims a goal at the acting character through
 * setCameraDestByTarget or back at the origin through resetCameraPos, and lets transCamera move
 * there. State changes are found by comparing stateNow with stateLast, which is written at the end
 * of each fighting frame. Awake sets up Bugly crash reporting.
 */
using UnityEngine;
using Game;

public sealed class battleCamera : MonoBehaviour {

	// =================================================================
	//  需求调整中的参数
	// =================================================================
	private const uint maxMonsters = 9;
	private const uint maxHeroes = 4;

	public float fov;


	// =================================================================
	//  内部变量
	// =================================================================
	
	GamePortal fsm = null;
    private Transform transformOfCamera=null;
    Vector3 center=Vector3.zero;
    /// <summary>
    /// Camera position when the fight began, which is the rest position and the point the spring
    /// returns to.
    /// </summary>
    Vector3 posOfCameraOrigin=Vector3.zero;
    /// <summary>
    /// Current goal; when it equals the origin, transCamera plays the return spring instead of
    /// chasing.
    /// </summary>
    Vector3 posOfCameraDest=Vector3.zero;

    FightState stateLast;
    FightState stateNow;
    
    bool hasFightBegun=false;
    /// <summary>
    /// transCamera does nothing until this is set, so the camera stays put until a target or the
    /// jump delay first moves it.
    /// </summary>
    bool hasMoved=false;

    bool jumpFlag=false;
    float jumpS=0f;
    public float jumpDelay;
	
	
	//vars for velocity edit
	Vector3 vPosStart;
	float vTimeStart;
	public float vTAU;
	public float vT;
	public float vPHI;//this is 2*pi/3

	public float xscale;
	public float yscale;
	public float zscale;

	/// <summary>
	/// Distance to push the camera along its forward toward a target, reduced by
	/// cameraForwardFactor per unit of scaled sideways offset.
	/// </summary>
	public float cameraForwardOnAttack;
	public float cameraForwardFactor;
	public float speedfactor;
	public float speedMin;

	bool bAllIdle;
	bool bJumpTime;


	// Use this for initialization
	void Start () {

		// These public tunables are overwritten here, so inspector values are ignored.
		jumpDelay=0.2f;

		vTAU=0.4f;
		vT=3.0f;
		vPHI=2.0943951f;
		
		xscale=0.5f;
		yscale=0.6f;
		zscale=0.6f;

		cameraForwardOnAttack=20.0f;
		cameraForwardFactor=8.0f;
		speedfactor=200.0f/120.0f; // speedfactor=Speed of camera move to destination/Speed of target translate
		speedMin=3.0f;

		//按屏幕宽高比设置fov
		float baseAspect=0.5625f;
		float screenAspect=(float)Screen.height/(float)Screen.width;
		float baseFov=5.6f;
		// A screen 1920 wide and 1080 high gives ratio 0.5625 and fov 5.6; 2340 by 1080 gives
		// about 0.46 and fov about 4.6, so wider screens get a narrower view.
		fov=baseFov/baseAspect*screenAspect;

		//获取游戏程序状态机
		fsm=GamePortal.Instance;
		hasFightBegun=false;
		hasMoved=false;
	}

    void Awake()
    {
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.ConfigDefault(null, null, null, 0);
        BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogError);
        BuglyAgent.ConfigAutoQuitApplication(false);
        // Bugly options are set before InitWithAppId, and GamePortal must already exist when Awake
        // runs.
        BuglyAgent.RegisterLogCallback(GamePortal.Instance.ProcessExceptionReport);
   

        // First initialize Bugly SDK.
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");

        // Enable exception handler.
        BuglyAgent.EnableExceptionHandler();
    }

	void LateUpdate () {
	    //判断条件
		//1、游戏Fight状态之前不做判断	
		//2、相机动画播放时不做判断

		if(!fsm.IsFighting() ||  fsm.IsCameraPlaying() )
		{
		
			resetCameraPos();
			return;
		}
		
		//更新fov设置
	    if (!fsm.IsCameraFovFixed()){
		    UnityEngine.Camera.main.fieldOfView = fov;
	    } 
		else if(fsm.IsCameraFovAlphaIn()){ 
			// set and keep the fov to the original level
			UnityEngine.Camera.main.fieldOfView = fsm.m_fCameraFov;
			fsm.m_fCameraFovStartTime = 0;
			fsm.m_fCameraFovTime = 0;
		}
	    else if(fsm.IsCameraFovAlphaOut()){
	    	// move the fov linearly from the camera fov to fov
	    	float durRatio = (Time.time - fsm.m_fCameraFovStartTime) / fsm.m_fCameraFovTime;

	    	if(durRatio >= 1){
	    		fsm.m_fCameraFovStartTime = 0;
	    		fsm.m_fCameraFovTime = 0;
	    		durRatio = 1f;
	    	}

			UnityEngine.Camera.main.fieldOfView 
			= fsm.m_fCameraFov + (fov - fsm.m_fCameraFov)*durRatio;
	    } 
	    
		//获取相机对象
		transformOfCamera=GetComponent<Camera>().transform; 
		
		//获取游戏程序当前状态		
		stateNow=fsm.GetState();
		
		//如果到了战斗结束专场状态或者快要进入初始状态
		if( isStateNew(FightState.AutoFightOver) ||
			isStateNew(FightState.Enter) ){

		  	hasFightBegun=false;    
		  	hasMoved=false;    
  		}
  		
  		if( isStateNew(FightState.Enter) ){
			transformOfCamera.position=posOfCameraOrigin;
  		}
  		
  		
  		//第一次进入战斗状态，记录相机原点并求出战场中心
  		if(!hasFightBegun){
	  		if( isStateNew(FightState.RoundStart) ||
	  			isStateNew(FightState.Plan) || 
	  			isStateNew(FightState.Ready)){
		  		// The first of these states after a reset fixes the origin and center for the
		  		// whole fight; getcenter needs transformOfCamera, assigned above.
		  		hasFightBegun = true;
		  		
		  		//原点
		  		posOfCameraOrigin=transformOfCamera.position;
		  		
		  		center=getcenter();
 			}
		}
		
		
		//request要显示出全部的怪物了
  		if( isStateNew(FightState.RequestAllMonster) ||
  			fsm.IsMonsterJump()               	||
            isStateNew(FightState.MonsterJoin)			 ){
	  		resetCameraPos();
		}
  		
		//进入飞行分支-打开
		if(isStateNew(FightState.FlyToUp) && jumpFlag==false){
	  		jumpS=Time.time;
	  		jumpFlag=true;
  		}

		// Jump time or all-idle turning true restarts the jump delay, after which the camera
		// returns to the origin.
		if(bJumpTime!=fsm.IsJumpTime() && fsm.IsJumpTime()){
			jumpS=Time.time;
			jumpFlag=true;
		}
		else if(bAllIdle!=fsm.IsAllIdle() && fsm.IsAllIdle()){
			jumpS=Time.time;
			jumpFlag=true;
		}
		bAllIdle=fsm.IsAllIdle();
		bJumpTime=fsm.IsJumpTime();
  		
  		//jumpDelay 以后合并-进入飞行分支-关闭
  		if(jumpFlag){
	  		if(Time.time-jumpS>jumpDelay){ 
	  			resetCameraPos();
		  		jumpFlag=false;
		  		hasMoved=true; 		  		
	  		}
  		}else{
		    // At the start of the enemy's round the camera aims at the enemy; Vector3.zero from
		    // the state machine means an empty slot.
		    if(stateNow==FightState.RoundStart && !fsm.IsYouRound()){
			    if(fsm.IsPVP()){
				    for(uint i=0;i<maxHeroes;i++){
					    Vector3 targetPos = fsm.GetPVPEnemyTargetPos(i);
					    if(targetPos!=Vector3.zero){
						    setCameraDestByTarget(targetPos,cameraForwardOnAttack);
						    break;
					    }
				    }
			    }
			    else{
				    //镜头看向进入战场的一组怪物
				    bool found=false;
				    // There is no break here, so each found monster updates the goal in turn and
				    // it ends at, or within 0.1 of, the last non-empty slot.
				    for(uint i=0;i<maxMonsters;i++){
					    Vector3 targetPos = fsm.GetMonsterTargetPos(i);
					    if(targetPos!=Vector3.zero){
						    found=true;
						    setCameraDestByTarget(targetPos,cameraForwardOnAttack);
					    }
				    }
				    if(!found){
					    resetCameraPos();
				    }
			    }
		    }

		    if(fsm.IsAttackState() || stateNow==FightState.ManualSkill){
			    if(stateNow==FightState.ManualSkill && !fsm.IsManualSkillCastOver()){
				    bool manualFlag=false;
				    Vector3 fighterPos = fsm.GetManualFighterPos(ref manualFlag);
				    // When manualFlag stays false the camera jumps straight to the caster, offset
				    // from the origin by the caster's offset from center plus one unit up, with no
				    // easing.
				    if(!manualFlag){
					    //直接将相机移到施法角色处
					    Vector3 offset = fighterPos-center;
					    posOfCameraDest=posOfCameraOrigin+offset+new Vector3(0f,1f,0f);
					    Vector3 currentPos = transformOfCamera.position;
					    transformOfCamera.Translate(posOfCameraDest-currentPos,Space.World);
					    // This branch returns early, so it records stateLast and reports the
					    // position itself.
					    stateLast=stateNow;
					    fsm.TransCamera(posOfCameraDest);
					    return;
				    }
				    if(fighterPos!=Vector3.zero){
					    setCameraDestByTarget(fighterPos,cameraForwardOnAttack);
				    }
			    }
			    else{
				    Vector3 targetPos = fsm.GetSelectCharacterPos();
				    if(targetPos!=Vector3.zero){
					    setCameraDestByTarget(targetPos,cameraForwardOnAttack);
				    }
			    }
		    }
		    else{
			    Vector3 currentPosition = transformOfCamera.position;
			    Vector3 cameraForward = transformOfCamera.forward.normalized;
			    Vector3 distanceVector = currentPosition-posOfCameraOrigin;
			    // Distance from the origin perpendicular to the view line, |d|² − (d·forward)²: a
			    // move of 5 purely along forward gives 25 − 25 = 0.
			    float distance = Mathf.Sqrt(Mathf.Max(0f,Mathf.Pow(distanceVector.magnitude,2f)-
			    	Mathf.Pow(Vector3.Dot(distanceVector,cameraForward),2f)));
			    
			    if (distance<0.00001f){
				    // If the camera has moved only along its view line, its current position
				    // becomes the new origin.
				    posOfCameraOrigin = transformOfCamera.position;
				    resetCameraPos();
			    }
		    }
	  }

		//将相机移至位置	
		transCamera(posOfCameraDest,speedfactor);
		
		//记录上一帧的状态
		stateLast=stateNow;
		
		//将相机放到对应的目标位置上
		fsm.TransCamera(posOfCameraDest);
	}

	//判断是否到达某种状态
	bool isStateNew(FightState s){
		// True only on the first frame stateNow equals s.
		return (stateNow==s && !(stateLast==s));
	}	
	
	//将相机位置移到vPosCameraDest
	void transCamera(Vector3 vPosCameraDest,float speedfactor){
		if(!hasMoved){
			return;
		}

		if((vPosCameraDest-posOfCameraOrigin).magnitude < 0.00001f){
			//spring
			Vector3 vPosToStart=posOfCameraOrigin-vPosStart;
			float vTToStart=Time.time-vTimeStart;
			// This is the time derivative of the offset (vPosStart −
			// origin)·e^(−t/vTAU)·cos(2πt/vT + vPHI)/cos(vPHI), which equals the start offset at t
			// = 0 and decays to zero; with the defaults the first velocity is about 1.13 × (start
			// − origin) per second, so the camera drifts a little farther out before swinging
			// back.
			Vector3 vector = (vPosToStart/Mathf.Cos(vPHI))
						*(
						Mathf.Exp(-vTToStart/vTAU)/vTAU * Mathf.Cos(2*Mathf.PI/vT * vTToStart+vPHI)
						+
						Mathf.Exp(-vTToStart/vTAU) * Mathf.Sin(2*Mathf.PI/vT * vTToStart+vPHI)* 2*Mathf.PI/vT
						);
			transformOfCamera.position=transformOfCamera.position + vector*Time.deltaTime;
			return;
		}
		
		Vector3 pos = transformOfCamera.position;
		Vector3 direction = vPosCameraDest - pos;
		if(direction.magnitude < 0.001f){
			return;
		}

		// Speed is distance times speedfactor with a floor of speedMin: 6 units away gives 10 per
		// second, while 0.9 units away gives 1.5, raised to 3.
		float speed = direction.magnitude * speedfactor;
		speed = speed<speedMin?speedMin:speed;

		Vector3 vt = direction.normalized * ( speed * Time.smoothDeltaTime);
		if(vt.magnitude>direction.magnitude){
			vt = vPosCameraDest - pos;
		}
		transformOfCamera.Translate(vt,Space.World);
	}
	
	//将相机目标复原到原点
	void resetCameraPos(){
		// When the goal is already the origin, leaving vTimeStart alone keeps a running spring
		// from restarting every frame.
		if((posOfCameraDest-posOfCameraOrigin).magnitude < 0.00001f){
			return;
		}
		
		posOfCameraDest=posOfCameraOrigin;
		vTimeStart=Time.time;
		vPosStart=transformOfCamera.position;
	}

	//摄像机的焦点对准动作的角色
	bool setCameraDestByTarget(Vector3 TargetPos,float cameraForwardDist){
		
		if(TargetPos==Vector3.zero){
			resetCameraPos();
			return true;
		}

	    Vector3 delta = TargetPos - center;
	    
	    float surX = 9.0f;
	    float surY = 3.0f;
	    float surZ = 9.0f;
	    if(Mathf.Abs(delta.x)>surX){delta.x=delta.x/Mathf.Abs(delta.x)*surX;}
	    if(Mathf.Abs(delta.y)>surY){delta.y=delta.y/Mathf.Abs(delta.y)*surY;}
	    if(Mathf.Abs(delta.z)>surZ){delta.z=delta.z/Mathf.Abs(delta.z)*surZ;}

	    Vector3 scale = new Vector3(xscale,yscale,zscale);
	    delta.Scale(scale);
				    
	    //求出新目标位置
    	float headFoward = cameraForwardDist-Mathf.Abs(delta.x)*cameraForwardFactor;
	    
	    // Example: a target at center + (12, 1, −4) clamps to (9, 1, −4), scales to (4.5, 0.6,
	    // −2.4), and headFoward = 20 − 4.5·8 = −16 pulls the camera 16 back along forward.
	    Vector3 end = posOfCameraOrigin 
                + delta
                + transformOfCamera.forward *headFoward;
	    // Changes under 0.1 are ignored, so a nearly still target does not restart the chase.
	    if((end-posOfCameraDest).magnitude >0.1f){
			posOfCameraDest=end;
			hasMoved=true;
			return true;
		}	
		return false;
	}

	//求相机视线与战场平面（monster0、hero2、monster8所在平面）的交点
	Vector3 getcenter(){
		// Objects named monster0, hero2 and monster8 must exist and be active, since
		// GameObject.Find returns null otherwise.
		Vector3 p0 = GameObject.Find("monster0").transform.position;
		Vector3 p1 = GameObject.Find("hero2").transform.position;
		Vector3 p2 = GameObject.Find("monster8").transform.position;
		Vector3 normal = Vector3.Cross(p1-p0,p2-p0);

		Vector3 camPos = transformOfCamera.position;
		Vector3 camForward = transformOfCamera.forward;

		//视线与平面平行时取三点的中心
		if(Mathf.Abs(Vector3.Dot(camForward,normal))<0.00001f){
			return (p0+p1+p2)/3f;
		}

		Vector3 hit = Vector3.Dot(p0-camPos,normal)/Vector3.Dot(camForward,normal)*camForward+camPos;
		return hit;
	}
}
