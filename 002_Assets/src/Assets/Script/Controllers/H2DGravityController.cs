/*
 * Integrates vertical speed for an owner supplied through an interface. On each Update a grounded
 * owner has any downward speed cleared, while upward speed is kept. An airborne owner loses
 * Gravity times the frame time plus LastFrameOverplusTime.
 */
using UnityEngine;

using Assets.Script.Shared;

namespace Assets.Script.Controllers
{
    public class H2DGravityController
    {        
        private IH2DCGravity<H2DGravityController> mH2DCGravity = null;        
        private float mVerticalSpeed;        

        public H2DGravityController(IH2DCGravity<H2DGravityController> instance)
        {
            this.mH2DCGravity = instance;
        }

        public float VerticalSpeed
        {
            get
            {
                return this.mVerticalSpeed;
            }
            set
            {
                this.mVerticalSpeed = value;
            }                    
        }

        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// Returns false only when no owner was given. For example, Gravity 20, deltaTime 0.02 and
        /// overplus 0.005 reduce the speed by 0.5.
        /// </summary>
        public bool Update()
        {
            if (null == this.mH2DCGravity)
            {
                return false;
            }
            if (this.mH2DCGravity.Grounded)
            {
                if (this.mVerticalSpeed < 0)
                {
                    this.mVerticalSpeed = 0;
                }                
            }
            else
            {
                this.mVerticalSpeed -= this.mH2DCGravity.Gravity * (Time.deltaTime + this.mH2DCGravity.LastFrameOverplusTime);
            }
            return true;
        }
    }
}
