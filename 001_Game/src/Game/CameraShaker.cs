/*
 * Supplies a random camera jitter from one shared instance. Start arms the shake with a duration,
 * a frequency and a power range. GetShakeOffset, called once per frame by the camera manager,
 * counts the duration down. It returns a nonzero offset only on frames where a full period has
 * passed, and zero otherwise. The static IsShaking flag tells both methods whether a shake is
 * running, and Update only checks that flag.
 */
using System;


namespace Game
{
    // 	震动组件类
    public class CameraShaker
    {
        public static CameraShaker Instance
        {
            get
            {
                return instance;
            }
        }

            /// <summary>
            /// These values are set by Start and zeroed when the shake ends.
            /// </summary>
            float remainingTime = 0.0f; // 剩余时间
            float shakePeriod = 0.0f; // 震动周期
            float minPower = 0.005f; // 震动幅度下限
            float maxPower = 0.005f; // 震动幅度上限
            float lastShakeTime = 0.0f; // 上次震动时间

            private ShakeData2 shakeData;
            private UnityEngine.Vector3 shakePosition;
            private float shakeStartTime;

            public UnityEngine.Vector3 GetShakeOffset()
            {
            UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;

            // 震动进行中
                if (IsShaking == true)
            {
                    //震动剩余时间
                    if (remainingTime > 0.0f)
                {
                        // 递减震动剩余时间
                        remainingTime -= UnityEngine.Time.smoothDeltaTime;

                    // 震动持续时间到达
                        if (remainingTime <= 0.0f)
                    {
                        IsShaking = false;     // 震动组件停止
                        remainingTime = 0.0f; // 震动剩余时间置0
                        shakePeriod = 0.0f; // 震动周期置0
                        minPower = 0.0f; // 震动幅度置0
                        maxPower = 0.0f;
                    }

                    // 震动持续时间未到达
                    else
                    {
                        // 计算实际差值时间
                        float fCurTime = UnityEngine.Time.time; // 游戏从启动到现在的时间（秒）
						float fDiffTime = fCurTime - lastShakeTime; // 与上次震动经历的时间

                        // 震动周期时长已到达
                        if (fDiffTime >= shakePeriod)
                        {
                            // 重置单个震动周期初始时间
                            lastShakeTime = fCurTime;
                                
                            // The power is a random point in [minPower, maxPower], taken in steps
                            // of 1%.
                            float power = (float)Math.Max(maxPower - minPower, 0.0f) * ((float)(ro.Next() % 100) / 100.0f); // 取得当前周期随机震动幅度
                            power += minPower;
                            // Each axis gets a random sign and size in [-1, 0.98) × power × 7. For
                            // example, a power of 0.01 gives at most about ±0.07 units.
                            offset.x = power * (-1 + 2f * (float)((ro.Next() % 100)) / 100f) * 7;
                            offset.y = power * (-1 + 2f * (float)((ro.Next() % 100)) / 100f) * 7;
                            }
                        }
                    }

                }
            
            return offset;
            }

            /// <summary>
            /// 响应战斗震动事件
            /// </summary>
            public void Start(float last, float cycle, float powerMin, float powerMax)
        {
			
            this.remainingTime = last; // 震动总持续时间
            // cycle is in shakes per second, so 20 gives a period of 0.05 seconds. A cycle of 0
            // gives an infinite period, so no jitter frame ever comes.
            this.shakePeriod = 1.0f/cycle; // 震动周期

            // Powers are given in thousandths. For example, 5 and 15 become 0.005 and 0.015.
            this.minPower = (float)(powerMin) / 1000.0f;
            this.maxPower = powerMax/ 1000.0f;
            IsShaking = true;  // 震动组件开始
			lastShakeTime = UnityEngine.Time.time;
		}

        public void PlayShake(ShakeData2 data,UnityEngine.Vector3 pos)
        {
            if (data == null)
                return;

			// Stores the shake data and position along with the start time. GetShakeOffset does
			// not read them.
			shakeStartTime = UnityEngine.Time.time;

            shakeData = data;
            shakePosition = pos;


        }

        // 更新震动组件
        public void Update()
        {
            // 初始检查
            if (IsShaking == false)
                return;
        }
		
		System.Random ro = new System.Random();

        private static readonly CameraShaker instance = new CameraShaker();

        /// <summary>
        /// Static, so it is shared even though the shake state lives in the instance.
        /// </summary>
        public static bool IsShaking = false;

    }
}
