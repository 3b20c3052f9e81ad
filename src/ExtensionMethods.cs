/*
 * Static extension helpers shared across the game. They cover transform geometry (facing, raycast
 * clearance, turning, hierarchy search and cleanup), colour and UI work (hex parsing, rect fills,
 * fades, iTween slides), coroutine delays, skill lookups over Skill arrays, Photon serialization
 * and lag-compensated animation, and vector clamping. The methods keep no state of their own.
 * LookAtAxis depends on AngleLerp and on HeroCamera.Instance. The IEnumerator helpers do nothing
 * until a MonoBehaviour passes them to StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;
using UnityEngine.UI;

public static class ExtensionMethods
{
    /// <summary>
    /// The values are distinct powers of two, so they can be OR-ed into one int without their bits
    /// overlapping.
    /// </summary>
    public enum StatusEffectNames { Slowed = 2, Rooted = 4 }
    //Checks to see if the position is in front of the target ( has to be within 90 degrees )
    public static bool FacingFront(this Transform target, Vector3 pos)
    {
        // If pos equals the target's position, the normalized offset is zero, so dot is 0 and the
        // result is false; a point exactly 90 degrees to the side also gives false.
        Vector3 dist = pos - target.transform.position;
        float dot = Vector3.Dot(dist.normalized, target.forward);
        if (dot > 0) { return true; }
        return false;
    }

    public static Color HalfShade(this Color col)
    {
        // Each RGB channel is halved, e.g. (0.8, 0.4, 0.2) becomes (0.4, 0.2, 0.1); the input
        // alpha is not used and the constant 255 is written instead.
        return new Color((col.r / 2f), (col.g / 2f), (col.b / 2f), 255f);
    }
    public static Color Opacity(this Color col, float perc)
    {
        // Only alpha is scaled, e.g. alpha 0.8 with perc 0.5 gives 0.4; RGB pass through
        // unchanged.
        return new Color(col.r, col.g, col.b, (col.a * perc));
    }

    public static Color ColorFromHex(string hex)
    {
        // Expects at least six hex digits with no leading '#', read as RR, GG, BB pairs and each
        // divided by 255, e.g. "FF8000" gives (1, 0.502, 0). A shorter string makes Substring
        // throw, and a non-hex pair makes byte.Parse throw. The three-argument Color constructor
        // sets alpha to 1.
        var r = (float)byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255;
        var g = (float)byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255;
        var b = (float)byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255;
        return new Color(r, g, b);
    }

    public static Vector3 AngleLerp(Vector3 StartAngle, Vector3 FinishAngle, float t)
    {
        // LerpAngle wraps each axis the short way round, e.g. x from 350 to 10 at t 0.5 gives 360
        // (the same as 0) rather than 180; it also clamps t to 0..1.
        float xLerp = Mathf.LerpAngle(StartAngle.x, FinishAngle.x, t);
        float yLerp = Mathf.LerpAngle(StartAngle.y, FinishAngle.y, t);
        float zLerp = Mathf.LerpAngle(StartAngle.z, FinishAngle.z, t);
        return new Vector3(xLerp, yLerp, zLerp);
    }

    //Delays action, similar to Invoke except using IEnumerator
    public static IEnumerator DoAfterSeconds(this float time, System.Action onComplete)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 stalls the callback. A null
        // onComplete throws only after the wait.
        yield return new WaitForSeconds(time);
        onComplete();
    }

    public static IEnumerator DoAfterThisFrame(System.Action onComplete)
    {
        // Resumes after the current frame has finished rendering, then runs the callback once.
        yield return new WaitForEndOfFrame();
        onComplete();
    }

    //Shows a status message on the label and plays its pop animation
    public static void PopStatus(this Text label, Color col, string message)
    {
        label.color = col;
        label.text = message;
        // Colour and text are set before the trigger so the pop animation shows the new message.
        // The label must have an Animator with a "pop" trigger, otherwise GetComponent returns
        // null and this line throws.
        label.GetComponent<Animator>().SetTrigger("pop");
    }

    //Returns the topmost type below object in the inheritance chain
    public static Type GetBaseType(this Type type)
    {
        // Walks up one level per call, e.g. for C : B : A it returns A, and a type that derives
        // directly from object is returned as is. For typeof(object) or an interface, BaseType is
        // null, and the next call then dereferences null.
        if (type.BaseType != typeof(object))
        {
            return GetBaseType(type.BaseType);
        }
        return type;
    }

    //Resets the transform to a fresh position, rotation and identity
    public static void ResetTransform(this Transform trans)
    {
        // Works in world space and leaves scale untouched.
        trans.position = Vector3.zero;
        trans.rotation = Quaternion.identity;
    }
    //Resets transform relative to its parent
    //Set first argument is false to exclude scale reseting
    //Set second argument to false to exclude rotation reseting
    public static void ResetLocal(this Transform trans, bool scale = true, bool rotation = true)
    {
        // Local position is always zeroed; only scale and rotation can be opted out.
        trans.localPosition = Vector3.zero;
        if (scale) { trans.localScale = Vector3.one; }
        if (rotation) { trans.localEulerAngles = Vector3.zero; }
    }

    //Clear all children within the object
    public static void ClearChildren(this Transform trans)
    {
        // Destroy is deferred to the end of the frame, so the children stay in place while this
        // loop enumerates them, and childCount is not yet 0 when the method returns.
        foreach (Transform child in trans)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    //Clears all children with a specific tag, recommende only use it for root objects that loop aren't too expensive
    public static void ClearChildrenWithTag(this Transform trans, string tag)
    {
        foreach (Transform child in trans)
        {
            // Only direct children are checked; tagged grandchildren under an untagged child
            // survive.
            if (child.tag == tag)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    //Clears all chilren with a specific tag, only use this for very rough cleanup, its very expensive
    public static void ClearTagWithinObject(this Transform target, string tag)
    {
        // Visits every descendant, even below a node already marked for destruction, because
        // Destroy is deferred and the recursion still sees those children.
        if (target.tag == tag) { GameObject.Destroy(target.gameObject); }
        for (int i = 0; i < target.childCount; i++)
        {
            target.GetChild(i).ClearTagWithinObject(tag);
        }
    }

    //Checks to see if the path towards the position is free of blocks, recommende using only 1 unit above ground
    public static bool ClearPath(this Transform source, Vector3 position, LayerMask mask)
    {
        // The ray runs from the source to position and is limited to their distance, so colliders
        // beyond the point are ignored. If the two points coincide, the length is 0 and the path
        // counts as clear. DrawLine is visible only in the editor's Scene view.
        Vector3 dist = position - source.transform.position;
        Ray ray = new Ray(source.transform.position, dist);
        Debug.DrawLine(position, source.position, Color.blue);
        RaycastHit check;
        if (Physics.Raycast(ray, out check, dist.magnitude, mask))
        {
            return false;
        }
        else
        { return true; }
    }

    //Gets point that does not pass through anything given layer mask, recommende using only 1 unit above ground
    public static Vector3 GetPhysicsPosition(this Transform source, Vector3 position, LayerMask mask)
    {
        Vector3 dist = position - source.transform.position;
        Ray ray = new Ray(source.transform.position, dist);
        Debug.DrawLine(position, source.position, Color.blue);
        RaycastHit check;
        // Returns the first hit point on the way, e.g. a wall 3 units along a 5-unit line gives
        // the point 3 units out; with no hit, the requested position comes back unchanged.
        if (Physics.Raycast(ray, out check, dist.magnitude, mask))
        {
            return check.point;
        }
        else { return position; }
    }

    //Search recursively for a child with x name
    public static Transform Search(this Transform target, string name)
    {
        // Depth-first and pre-order: the target itself is tested first, and the first match down
        // the first branch wins; returns null if nothing matches.
        if (target.name == name) return target;
        for (int i = 0; i < target.childCount; i++)
        {
            Transform result = Search(target.GetChild(i), name);
            if (result != null) return result;
        }
        return null;
    }

    //Retrives a skill with a specific ID number from an array of skills
    public static Skill GetSkill(this Skill[] skillList, int skillID)
    {
        // Null slots are skipped and the first match is returned, or null. The ID is read through
        // skillComponent.data here, whereas GetChargedSkill and GetSkillIDs read skillData.
        return Array.Find(skillList, s => s != null && s.skillComponent.data.id == skillID);
    }

    //Retrives a charged skill with a specific ID number from an array of skills
    public static ChargedSkill GetChargedSkill(this Skill[] skillList, int skillID)
    {
        Skill skill = Array.Find(skillList, s => s != null && s.skillData.id == skillID);
        // Returns null when no skill has the ID. A match whose skillComponent is not a
        // ChargedSkill makes the cast throw InvalidCastException.
        return skill == null ? null : (ChargedSkill)skill.skillComponent;
    }

    //Serializes the given values with the Photon protocol
    public static byte[] FormatData(params object[] incData)
    {
        // params packs all arguments into one object[], so they are serialized together as a
        // single array, in call order.
        return ExitGames.Client.Photon.Protocol.Serialize(incData);
    }

    //Collects the IDs of all assigned skills
    public static List<int> GetSkillIDs(this Skill[] skills)
    {
        // Order follows the array and null slots are skipped, so a list index does not map back to
        // a slot index.
        List<int> ids = new List<int>();
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] != null)
            {
                ids.Add(skills[i].skillData.id);
            }
        }
        return ids;
    }
    
    //Custom fill method
    public static void FillRect(this RectTransform rTransform, RectTransform fillRect, float fillPercent, FillType fillType)
    {
        // Bottom keeps the full width, scales the height and pins the bottom edge: for a 100-high
        // fillRect at 0.3, the height is 30 and the centre y is -(50 - 15) = -35, putting the
        // bottom edge at -50, the bottom of a 100-high rect centred on 0.
        if (fillType == FillType.Bottom)
        {
            rTransform.sizeDelta = new Vector2(fillRect.sizeDelta.x, fillRect.sizeDelta.y * fillPercent);
            rTransform.localPosition = new Vector3(rTransform.localPosition.x, -((fillRect.sizeDelta.y / 2) - (rTransform.sizeDelta.y / 2)), rTransform.localPosition.z);
        }
        
        else if (fillType == FillType.Center)
        {
            // Center scales both axes and leaves the position alone, so the fill grows from the
            // middle.
            rTransform.sizeDelta = fillRect.sizeDelta * fillPercent;
        }

        else if (fillType == FillType.Reverse)
        {
            rTransform.sizeDelta = new Vector2(fillRect.sizeDelta.x, fillRect.sizeDelta.y * fillPercent);
            // Reverse mirrors Bottom and pins the top edge: the same 100-high, 0.3 case gives a
            // centre y of +35.
            rTransform.localPosition = new Vector3(rTransform.localPosition.x, (fillRect.sizeDelta.y / 2) - (rTransform.sizeDelta.y / 2), rTransform.localPosition.z);
        }

        //Cap the size just incase
        if (rTransform.sizeDelta.magnitude > fillRect.sizeDelta.magnitude)
        {
            // The cap compares diagonal lengths, so a fillPercent above 1 snaps back to the full
            // fillRect size. Fill types not handled above leave the size as it was.
            rTransform.sizeDelta = fillRect.sizeDelta;
        }
    }

    //Applies an animator setting with lag compensation, results vary
    public static void SetTriggerCompensated(this Animator anim, string trigger, double timestamp, float clipLength)
    {
        // The delay since the sender's Photon timestamp is capped at 0.2 s and turned into a
        // fraction of the clip, e.g. 0.1 s late on a 0.5 s clip sets LagComp to 1.2. clipLength
        // must be non-zero. A timestamp ahead of local Photon time gives a value below 1.
        float timeDiff = (float)(PhotonNetwork.time - timestamp);
        if (timeDiff > 0.2f) { timeDiff = 0.2f; }
        timeDiff = timeDiff / clipLength;
        anim.SetFloat("LagComp", 1 + timeDiff);
        anim.SetTrigger(trigger);
    }

    public static void OverrideTrigger(this Animator anim, string trigger, string newTrigger)
    {
        // The old trigger is reset first so that, if it is still pending, it cannot fire after the
        // new one.
        anim.ResetTrigger(trigger);
        anim.SetTrigger(newTrigger);
    }

    //Quick check to see if a player is on the same team as you
    public static bool IsFriendly(this PhotonPlayer player)
    {
        // Compares the given player's team with the local Photon player's team, so a player passed
        // in is always friendly to itself.
        return player.GetTeam() == PhotonNetwork.player.GetTeam();
    }

    //If the 'other's team is the same as yours, return true.
    public static bool IsFriendly(this PunTeams.Team team1)
    {
        // Needs Hero.LocalHero to be set, since its PlayerTeam() is read on every call.
        if (team1 == Hero.LocalHero.PlayerTeam()) { return true; }
        return false;
    }

    public static Vector3 GetPointWithinRange(this Vector3 Start, Vector3 Target, float Range)
    {
        // Always lands exactly Range from Start toward Target, even past it: with Start at the
        // origin and Target (10,0,0), Range 3 gives (3,0,0) and Range 15 gives (15,0,0). If Target
        // equals Start, the direction is zero and Start is returned.
        Vector3 direction = (Target - Start).normalized;
        return Start + (Range * direction);
    }

    public static void FacePosition(this Transform trans, Vector3 pos)
    {
        Vector3 targetPos = pos - trans.position;
        // Zeroing y keeps the turn to yaw only. When pos is directly above or below the transform
        // the flattened vector is zero, so the current forward is reused instead of calling
        // LookRotation on a zero vector.
        targetPos.y = 0;
        if (targetPos == Vector3.zero) { 
            targetPos = trans.forward; 
        }
        trans.rotation = Quaternion.LookRotation(targetPos);
    }

    public static void LookAtAxis(this Transform trans, Vector2 axis, float maxRotationSpeed = 50)
    {
        if (axis.magnitude == 0) { return;}
        // Atan2(x, y) measures the stick angle clockwise from straight up, e.g. (1,0) gives 90 and
        // (0,1) gives 0. Adding the camera's yaw makes the input camera-relative. Per frame, t is
        // deltaTime times speed, about 0.83 at 60 fps with the default 50, and LerpAngle clamps it
        // at 1. A zero axis returns early so releasing the stick keeps the current heading.
        Vector3 Ang = new Vector3(trans.eulerAngles.x, (Mathf.Atan2(axis.x, axis.y) * Mathf.Rad2Deg), trans.eulerAngles.z);
        Ang.y += HeroCamera.Instance.transform.eulerAngles.y;
        trans.eulerAngles = (AngleLerp(trans.eulerAngles, Ang, Time.deltaTime * maxRotationSpeed));
    }

    public static Vector3 GetRelativeDirection(this Vector2 axis, Transform t)
    {
        // For an unrotated t, Cross(right, up) is (0,0,1), so axis.y moves along the horizontal
        // forward and axis.x along t.right. Normalizing the cross product keeps its length at 1
        // when t.right is tilted.
        Vector3 forwardRelative = t.right * axis.x;
        Vector3 rightRelative = (Vector3.Cross(t.right, Vector3.up).normalized) * axis.y;
        return forwardRelative + rightRelative;
    }

    public static IEnumerator TweenFill(this Image img, float end, float time)
    {
        float startAmt = img.fillAmount;
        float t = 0f;
        // The loop only runs while the fill is below end, so a lower or equal end exits at once
        // and snaps the value. A time of 0 makes t infinite, and Lerp's clamp then finishes in one
        // frame.
        while (img.fillAmount < end)
        {
            t += Time.deltaTime / time;
            img.fillAmount = Mathf.Lerp(startAmt, end, t);
            yield return null;
        }
        img.fillAmount = end;
    }

    //Inflict damage to all players in the list
    public static void RequestHitsRPC(this List<Character> targets, int damage, double impactTime = 0.0, int attacker = -1)
    {
        // The same damage, impact time and attacker are forwarded to each character in list order;
        // the defaults are 0.0 and -1.
        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].RequestHit(damage, impactTime, attacker);
        }
    }



    #region iTween Extensions
    //Moves the object to x
    public static void SlideX(this GameObject go, float delay, float animDuration, float toX, string onComplete = "", GameObject onCompleteTarget = null)
    {
        // The oncomplete keys are added only when a target is given; without one, the onComplete
        // name is not passed to iTween at all.
        if (onCompleteTarget != null)
        {
            iTween.MoveTo(go, iTween.Hash("x", toX, "easeType", "easeInOutExpo", "delay", delay, "time", animDuration, "oncomplete", onComplete, "oncompletetarget", onCompleteTarget));
        }
        else
        {
            iTween.MoveTo(go, iTween.Hash("x", toX, "easeType", "easeInOutExpo", "delay", delay, "time", animDuration));
        }
    }

    //Moves the object to x, starting here
    public static void SlideXFrom(this GameObject go, float delay, float animDuration, float fromX, float toX, string onComplete = "")
    {
        // The zero-time move places the object at fromX so the second tween starts from there;
        // that second tween carries the caller's delay.
        iTween.MoveTo(go, iTween.Hash("x", fromX, "easeType", "easeInOutExpo", "delay", 0, "time", 0));
        iTween.MoveTo(go, iTween.Hash("x", toX, "easeType", "easeInOutExpo", "delay", delay, "time", animDuration, "oncomplete", onComplete));
    }

    //Moves the object to y
    public static void SlideY(this GameObject go, float delay, float animDuration, float toY, string onComplete = "")
    {
        iTween.MoveTo(go, iTween.Hash("y", toY, "easetype", "easeInOutExpo", "delay", delay, "time", animDuration, "oncomplete", onComplete));
    }

    //Moves the object from y to x
    public static void SlideYFrom(this GameObject go, float delay, float animDuration, float fromY, float toY, string onComplete = "")
    {
        iTween.MoveTo(go, iTween.Hash("y", fromY, "easeType", "easeInOutExpo", "delay", 0, "time", 0));
        iTween.MoveTo(go, iTween.Hash("y", toY, "easetype", "easeInOutExpo", "delay", delay, "time", animDuration, "oncomplete", onComplete));
    }

    public static void ChangeColor(this GameObject go, Color toColor, float animDuration, string onComplete = "")
    {
        iTween.ColorTo(go, iTween.Hash("color", toColor, "time", animDuration, "oncomplete", onComplete));
    }

    public static void ScaleLoop(this GameObject go, float time = 1f)
    {
        // ScaleFrom treats (1.1, 1.1, 1) as the start: each cycle jumps there and shrinks back to
        // the object's current scale, repeating until the tween is stopped.
        iTween.ScaleFrom(go, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1f), "looptype", iTween.LoopType.loop, "time", time));
    }

    public static IEnumerator FadeOut(this GameObject go, float time = 0.3f)
    {
        // A CanvasGroup is added if missing, so any GameObject can be faded.
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if(cg == null)
        {
            cg = go.AddComponent<CanvasGroup>();
        }
        float t = 0f;
        // SmoothStep eases the fade and clamps at 1, so the frame where t passes 1 sets alpha to
        // exactly 0. Afterwards the object is deactivated and alpha is restored to 1, so a later
        // SetActive(true) shows it fully opaque.
        while (t <= 1.0f)
        {
            t += Time.deltaTime / time;
            cg.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
        go.SetActive(false);
        cg.alpha = 1;
    }

    public static IEnumerator FadeIn(this GameObject go, float time = 0.6f)
    {
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg == null)
        {
            cg = go.AddComponent<CanvasGroup>();
        }
        // Alpha is zeroed before activation so the object never shows for a frame at full opacity.
        cg.alpha = 0f;
        go.SetActive(true);
        float t = 0f;
        while (t <= 1.0f)
        {
            t += Time.deltaTime / time;
            cg.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
    }
    #endregion

    public static Vector3 ClampMagnitudeRange(this Vector3 v, float max, float min)
    {
        // Note the argument order, max before min. Squares are compared in double to skip the
        // square root, e.g. length 10 with max 5 gives length 5. A zero vector stays zero even
        // when min is positive, because normalized returns zero.
        double sm = v.sqrMagnitude;
        if (sm > (double)max * (double)max) return v.normalized * max;
        else if (sm < (double)min * (double)min) return v.normalized * min;
        return v;
    }

    //I used sqrMagnitude which is faster than just using plain old magnitude, big reason why its wise to use this one. FYI its the distance, but without the squareroot calculation so its more efficient
    public static Vector2 ClampMagnitudeRange(this Vector2 v, float max, float min)
    {
        // Same rules as the Vector3 overload, including the max-before-min order and the
        // zero-vector case.
        double sm = v.sqrMagnitude;
        if (sm > (double)max * (double)max) return v.normalized * max;
        else if (sm < (double)min * (double)min) return v.normalized * min;
        return v;
    }

    public static Vector3 ClampMagnitudeMin(this Vector3 v, float min)
    {
        // Only lengthens the vector; a zero vector stays zero because normalized returns zero.
        if (v.magnitude < min)
            v = v.normalized * min;
        return v;
    }
}
