/*
 * Places copies of one sprite on concentric rings around this object and spins each ring. Start
 * clones srcSprite until there is one object per ring slot, spaces each ring's slots evenly,
 * stores their start angles and picks one of the two positioning methods. Every frame, Update
 * advances each ring's curRadian and calls that method, which puts each slot at its start radian
 * plus curRadian on a circle of curRadius. UpdateSize and ResetSize change only curRadius, so size
 * and spin act independently.
 */
using UnityEngine;

public class GoalCirclePlusEffect : MonoBehaviour {
    [System.Serializable]
    public class PlusEffect {
        public float radius;
        public float minimunRadius;
        public int num;
        public float startAngle;
        public float spriteAlpha = 1f;
        public float angleSpeedPerSecond = 1f;

        public Transform[] trs {
            get;
            set;
        }

        public float[] startRadians {
            get;
            set;
        }

        public float curRadian {
            get;
            set;
        }

        public float curRadius {
            get;
            set;
        }
    }

    private const float FULL_RADIAN = 6.2831855f;

    public UISprite srcSprite;

    public int round;

    public bool billboard;

    public PlusEffect[] effects;

    private UpdatePosFunc updateFunc;

    public float curRadiusRatio {
        get;
        set;
    }

    private void Start() {
        this.curRadiusRatio = 1f;
        if (this.effects != null) {
            int total = 0;
            for (int i = 0; i < this.effects.Length; i++) {
                if (this.effects[i].num > 0) {
                    // Rings with num of zero or less get no arrays, and the later loops run zero
                    // times for them, so they are simply skipped.
                    this.effects[i].trs = new Transform[this.effects[i].num];
                    this.effects[i].startRadians = new float[this.effects[i].num];
                    this.effects[i].curRadius = this.effects[i].radius;
                    total += this.effects[i].num;
                } else {
                    Debug.LogWarning("Invalid plus effect");
                }
            }
            if (total > 0) {
                GameObject[] objects = new GameObject[total];
                if (this.srcSprite != null) {
                    // The source sprite itself fills the first slot, so only total minus one
                    // clones are made: rings of 4 and 6 give 10 slots and 9 clones.
                    objects[0] = this.srcSprite.gameObject;
                    Vector3 localScale = this.srcSprite.transform.localScale;
                    for (int j = 1; j < total; j++) {
                        objects[j] = Instantiate(this.srcSprite.gameObject) as GameObject;
                        objects[j].transform.parent = transform;
                        objects[j].transform.localScale = localScale;
                        objects[j].transform.localRotation = Quaternion.identity;
                    }
                    int objectIndex = 0;
                    for (int k = 0; k < this.effects.Length; k++) {
                        // Slots start a quarter turn in and are step apart: with num 4 they sit at
                        // pi/2, pi, 3pi/2 and, after the wrap, 0, and then startAngle in degrees
                        // is added to each.
                        float step = FULL_RADIAN / this.effects[k].num;
                        float radian = 1.57079577f;
                        for (int l = 0; l < this.effects[k].num; l++) {
                            this.effects[k].trs[l] = objects[objectIndex++].transform;
                            this.effects[k].startRadians[l] = radian + this.effects[k].startAngle * Mathf.Deg2Rad;
                            radian += step;
                            if (radian >= FULL_RADIAN) {
                                radian -= FULL_RADIAN;
                            }
                            UISprite sprite = this.effects[k].trs[l].GetComponent<UISprite>();
                            if (sprite != null) {
                                sprite.alpha = this.effects[k].spriteAlpha;
                            }
                        }
                    }
                } else {
                    // Without a source sprite there is nothing to place or spin.
                    this.effects = null;
                    // Update and the size methods check effects for null, so leaving updateFunc
                    // unset here does no harm.
                    return;
                }
            }
            if (this.billboard) {
                this.updateFunc = new UpdatePosFunc(this.UpdatePositionBillboard);
            } else {
                this.updateFunc = new UpdatePosFunc(this.UpdatePosition);
            }
            // Positions the sprites once now, so they are placed before the first Update.
            this.updateFunc();
        }
    }

    /// <summary>
    /// Restores each ring's configured radius without the minimunRadius clamp that UpdateSize
    /// applies.
    /// </summary>
    public void ResetSize() {
        if (this.effects != null) {
            for (int i = 0; i < this.effects.Length; i++) {
                this.effects[i].curRadius = this.effects[i].radius;
            }
        }
        this.curRadiusRatio = 1f;
    }

    /// <summary>
    /// percent scales every ring's configured radius with a lower bound only: radius 100 with
    /// minimunRadius 40 gives 40 for percent 0.3 and 150 for percent 1.5.
    /// </summary>
    public void UpdateSize(float percent) {
        this.curRadiusRatio = percent;
        if (this.effects != null) {
            for (int i = 0; i < this.effects.Length; i++) {
                this.effects[i].curRadius = this.effects[i].radius * this.curRadiusRatio;
                if (this.effects[i].curRadius < this.effects[i].minimunRadius) {
                    this.effects[i].curRadius = this.effects[i].minimunRadius;
                }
            }
        }
    }

    private void Update() {
        if (this.effects != null) {
            for (int i = 0; i < this.effects.Length; i++) {
                // angleSpeedPerSecond is in degrees: at 90 with a 0.02 s frame the ring turns 1.8
                // degrees, about 0.0314 radians. The single wrap below brings curRadian back into
                // 0 to 2 pi after a step of less than a full turn in either direction.
                this.effects[i].curRadian += Time.deltaTime * this.effects[i].angleSpeedPerSecond * Mathf.Deg2Rad;
                if (this.effects[i].curRadian >= FULL_RADIAN) {
                    this.effects[i].curRadian -= FULL_RADIAN;
                } else {
                    if (this.effects[i].curRadian < 0f) {
                        this.effects[i].curRadian += FULL_RADIAN;
                    }
                }
            }
            this.updateFunc();
        }
    }

    private void UpdatePosition() {
        for (int i = 0; i < this.effects.Length; i++) {
            for (int j = 0; j < this.effects[i].num; j++) {
                float radian = this.effects[i].startRadians[j] + this.effects[i].curRadian;
                // Taking x from sine and y from cosine puts radian 0 straight up and pi/2 on the
                // positive x side, so with x right and y up a positive speed turns clockwise.
                float x = Mathf.Sin(radian) * this.effects[i].curRadius;
                float y = Mathf.Cos(radian) * this.effects[i].curRadius;
                this.effects[i].trs[j].localPosition = new Vector3(x, y, 0f);
                // Rotating by minus the angle turns each sprite's local up to point away from the
                // centre.
                this.effects[i].trs[j].localRotation = Quaternion.AngleAxis(-radian * Mathf.Rad2Deg, Vector3.forward);
            }
        }
    }

    /// <summary>
    /// Places sprites the same way as UpdatePosition but leaves rotation alone, so the clones keep
    /// the identity rotation set in Start.
    /// </summary>
    private void UpdatePositionBillboard() {
        for (int i = 0; i < this.effects.Length; i++) {
            for (int j = 0; j < this.effects[i].num; j++) {
                float radian = this.effects[i].startRadians[j] + this.effects[i].curRadian;
                float x = Mathf.Sin(radian) * this.effects[i].curRadius;
                float y = Mathf.Cos(radian) * this.effects[i].curRadius;
                this.effects[i].trs[j].localPosition = new Vector3(x, y, 0f);
            }
        }
    }

    private delegate void UpdatePosFunc();
}
