/*
 * Moves a target object each frame using a launch velocity that decays toward zero plus a growing
 * pull toward the end point, and stops once the object reaches or passes the end. Shoot copies the
 * parameters and starts after an optional delay; the finish action fires once, on arrival.
 */
using UnityEngine;
using System.Collections;
using System;

public class Shooter : MonoBehaviour
{
    public class ShooterPara
    {
        public GameObject go;
        public Vector3 begin;
        public Vector3 end;
        public Vector3 initspeed;
        public Action onFinished;
        public float absorbBaseSpeed = 0;
        public float absorbAcceleration = 0;

        /// <summary>
        /// initspeed is multiplied by this factor once, in Shoot.
        /// </summary>
        public float speedFactor = 20;
        public float reductionTime = 1;//衰减时间
    }
    private ShooterPara sp;
    bool canShoot;

    private Vector3 currentPos;
    private Vector3 currentSpeed;

    private float rTime = 0;
    private float abSpeed = 0;

    private float delaytime;

    public string shootname;

    public void Shoot(ShooterPara sp, float delay = 0)
    {
        this.sp = sp;
        currentSpeed = sp.initspeed * sp.speedFactor;
        currentPos = sp.go.transform.localPosition;
        rTime = sp.reductionTime;
        abSpeed = sp.absorbBaseSpeed;
        StartCoroutine(Begin(delay));
    }

    private IEnumerator Begin(float time)
    {
        yield return new WaitForSeconds(time);
        canShoot = true;
    }

    void Update()
    {
        if (!canShoot)
            return;

        abSpeed += sp.absorbAcceleration * Time.deltaTime;
        Vector3 absorbSpeed = (sp.end - sp.go.transform.localPosition).normalized * abSpeed;
        
        rTime -= Time.deltaTime;
        if (rTime < 0)
            rTime = 0;

        // Multiplied by the remaining time every frame, so the launch velocity shrinks each frame
        // and is zero once reductionTime runs out, leaving only the pull.
        currentSpeed *= rTime;

        Vector3 v = currentSpeed + absorbSpeed;

        currentPos += v * Time.deltaTime;

        // This is at most zero when the new position is at or beyond the end as seen from the
        // current position, so arrival is caught even if a step overshoots.
        if (Vector3.Dot(currentPos - sp.end, sp.go.transform.localPosition - sp.end) <= 0)
        {
            sp.go.transform.localPosition = Vector3.zero;
            canShoot = false;
            if (sp.onFinished != null)
                sp.onFinished();
        }
        else
        {
            sp.go.transform.localPosition = currentPos;
        }
    }
}
