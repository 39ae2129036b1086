/*
 * Flip-book animation: Update swaps the sprite to the next frame of the first listed animation
 * each time 1/fps seconds accumulate, then either wraps or holds on the last frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 序列帧的动画表现：一组图片轮流显示实现动画效果
/// </summary>
public class SimpleSpriteAnimator : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public List<Animation> animations = new List<Animation>();
    public int currentFrame
    {
        get;
        private set;
    }

    private float timer;
    private bool needUpdateDelay;

    private Animation currentAnimation;
    private float delay;

    private void Start()
    {
        // Only the first animation is ever played, so the list must not be empty.
        currentAnimation = animations[0];
        UpdateDelay(currentAnimation);
        // The first frame is assigned only when the renderer is fetched here; a renderer set in
        // the Inspector keeps its sprite until the first advance.
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = currentAnimation.frames[0];
        }
    }

    private void Update()
    {
        if (needUpdateDelay)
            UpdateDelay(currentAnimation);

        if (timer < delay)
        {
            timer += Time.deltaTime;
            return;
        }

        // Subtracting keeps the leftover time, but at most one frame advances per Update, even
        // after a long frame.
        timer -= delay;
        NextFrame(currentAnimation);
        spriteRenderer.sprite = currentAnimation.frames[currentFrame];
    }

    /// <summary>
    /// 根据动画的fps更新图片变换间隔
    /// </summary>
    private void UpdateDelay(Animation animation)
    {
        // Example: fps 12 gives about 0.083 seconds per frame; fps 0 gives infinity, so the frames
        // never advance.
        delay = 1f / animation.fps;
        needUpdateDelay = false;
    }


    /// <summary>
    /// 获取下一帧
    /// </summary>
    private void NextFrame(Animation animation)
    {
        currentFrame++;
        if (currentFrame >= animation.frames.Count)
        {
            if (animation.loop)
            {
                currentFrame = 0;
            }
            else
            {
                // A non-looping animation stops on its last frame.
                currentFrame = animation.frames.Count - 1;
            }
        }
    }

    /// <summary>
    /// 序列帧动画类
    /// </summary>
    [Serializable]
    public class Animation
    {
        public string name;
        public List<Sprite> frames = new List<Sprite>();
        public int fps;
        public bool loop;
    }
}
