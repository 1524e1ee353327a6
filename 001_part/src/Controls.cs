/*
 * Runs an instructions screen made of a horizontally sliding strip of pages and a dropdown
 * selector with one button per page. Update eases the strip each frame toward the x position of
 * currentPage. Back and Next step through the pages only while the dropdown is closed, and
 * ChangePage picks a page only while it is opening or open. The private dropDown field is the
 * shared state: 0 closed, 1 opening, 2 open, 3 closing. The DropDown coroutine moves between these
 * states, and each of its animation loops stops early when another call changes that state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Controls : MonoBehaviour
{
    /// <summary>
    /// Each entry supplies the button whose collider and renderer the dropdown toggles and fades,
    /// plus the indicatorOffset used for the open layout.
    /// </summary>
    public InstructionsPage[] pages;

    public int currentPage;
    public COD_UIMgr uiMgr;
    /// <summary>
    /// Dropdown state: 0 closed, 1 opening, 2 open, 3 closing; Back, Next, ChangePage and each
    /// DropDown loop test it.
    /// </summary>
    private int dropDown;
    public Transform dropDownBG;
    public Transform firstButton;
    public Transform page;

    public Transform indicator1;
    public Transform indicator2;

    public Controls() {
    }

    public virtual void Start() {
        // Sets this object's own material to 70% opacity.
        Color col = renderer.material.color;
        col.a = 0.7f;
        renderer.material.color = col;
        currentPage = 0;
        for (int i = 0; i < pages.Length; i++) {
            // Every button collider starts disabled so no page can be picked until the dropdown
            // opens; only the current page's button stays visible.
            pages[i].button.collider.enabled = false;
            if (i != currentPage) {
                Color col2 = pages[i].button.renderer.material.color;
                col2.a = 0;
                pages[i].button.renderer.material.color = col2;
            }
        }
    }

    /// <summary>
    /// Puts the control back into the closed layout on page 0. Unlike Start, it forces the current
    /// button opaque, re-enables the background collider and snaps the page strip into place
    /// instead of letting Update slide it.
    /// </summary>
    public virtual void Setup() {
        currentPage = 0;
        dropDown = 0;
        for (int i = 0; i < pages.Length; i++) {
            pages[i].button.collider.enabled = false;
            if (i != currentPage) {
                Color col = pages[i].button.renderer.material.color;
                col.a = 0;
                pages[i].button.renderer.material.color = col;
            }
        }
        Color col2 = pages[currentPage].button.renderer.material.color;
        col2.a = 1;
        pages[currentPage].button.renderer.material.color = col2;
        dropDownBG.collider.enabled = true;
        Vector3 bgPos = dropDownBG.localPosition;
        bgPos.y = 10;
        dropDownBG.localPosition = bgPos;
        Vector3 buttonPos = firstButton.localPosition;
        // Example: page 0 gives 10 - 0.6 + 0 = 9.4, page 1 gives 11.6 and page 2 gives 13.8, so
        // the button rises 2.2 per page.
        buttonPos.y = 10 + 20 * (float)(0.03 * (currentPage - 1)) + 20 * (float)(0.08 * currentPage);
        firstButton.localPosition = buttonPos;
        // These are the same closed-layout positions the closing animation targets.
        indicator1.localPosition = new Vector3(-6, 8, indicator1.localPosition.z );
        indicator2.localPosition = new Vector3(6, 8, indicator2.localPosition.z);
        Vector3 angles1 = indicator1.localEulerAngles;
        angles1.z = 0;
        indicator1.localEulerAngles = angles1;
        Vector3 angles2 = indicator2.localEulerAngles;
        angles2.z = 0;
        indicator2.localEulerAngles = angles2;
        Vector3 pagePos = page.localPosition;
        // Each page is one widthP * 100 step to the left, so page n sits at -n * widthP * 100.
        pagePos.x = currentPage * (Utilities.widthP * -100);
        page.localPosition = pagePos;
    }

    public virtual void Back() {
        // Ignored while the dropdown is in any state other than closed, or when already on the
        // first page.
        if (dropDown == 0 && currentPage > 0) {
            currentPage--;
            Vector3 buttonPos = firstButton.localPosition;
            buttonPos.y = 10 + 20 * (float)(0.03 * (currentPage - 1)) + 20 * (float)(0.08 * currentPage);
            firstButton.localPosition = buttonPos;
            // Shows only the new current page's button and hides all the others.
            Color col = pages[currentPage].button.renderer.material.color;
            col.a = 1;
            pages[currentPage].button.renderer.material.color = col;
            for (int i = 0; i < pages.Length; i++) {
                if (i == currentPage) {
                    continue;
                }
                Color col2 = pages[i].button.renderer.material.color;
                col2.a = 0;
                pages[i].button.renderer.material.color = col2;
            }
        }
    }

    public virtual void Next() {
        // Mirror of Back, bounded by the last page index.
        if (dropDown == 0 && currentPage < pages.Length - 1) {
            currentPage++;
            Vector3 buttonPos = firstButton.localPosition;
            buttonPos.y = 10 + 20 * (float)(0.03 * (currentPage - 1)) + 20 * (float)(0.08 * currentPage);
            firstButton.localPosition = buttonPos;
            Color col = pages[currentPage].button.renderer.material.color;
            col.a = 1;
            pages[currentPage].button.renderer.material.color = col;
            for (int i = 0; i < pages.Length; i++) {
                if (i == currentPage) {
                    continue;
                }
                Color col2 = pages[i].button.renderer.material.color;
                col2.a = 0;
                pages[i].button.renderer.material.color = col2;
            }
        }
    }

    public virtual void ChangePage(int targ) {
        // Accepted only while opening (1) or open (2). Disabling every button collider blocks a
        // second pick during the close, and re-enabling the background collider lets the dropdown
        // be reopened. The closing run sets state 3, which also cuts short any opening loop still
        // running.
        if (dropDown != 0 && dropDown != 3) {
            currentPage = targ;
            for (int i = 0; i < pages.Length; i++) {
                pages[i].button.collider.enabled = false;
            }
            dropDownBG.collider.enabled = true;
            StartCoroutine(DropDown(false));
        }
    }

    public virtual void Update() {
        // Speed is four times the remaining distance, at least 50, then doubled. For example, 100
        // units away moves at 800 units per second, and under 12.5 units away moves at a steady
        // 100, so the strip eases in and still arrives.
        float speed = Mathf.Abs(page.localPosition.x - currentPage * (Utilities.widthP * -100)) * 4;
        speed = Mathf.Clamp(speed,50, float.PositiveInfinity);
        float x = Mathf.MoveTowards(page.localPosition.x, currentPage * (Utilities.widthP * -100),speed * 2 * Utilities.deltaTime);
        Vector3 pagePos = page.localPosition;
        pagePos.x = x;
        page.localPosition = pagePos;
    }

    public virtual void Close() {
        uiMgr.Back(gameObject);
    }

    public virtual IEnumerator DropDown(bool open) {
        Vector3 sPos = default(Vector3);
        Vector3 kPos = default(Vector3);
        Vector3 sPos2 = default(Vector3);
        Vector3 kPos2 = default(Vector3);
        Vector3 sPos3 = default(Vector3);
        Vector3 kPos3 = default(Vector3);
        Vector3 sPos4 = default(Vector3);
        Vector3 kPos4 = default(Vector3);
        if (open) {
            // The current page's button stays visible at the top, so only the others fade in.
            List<Renderer> fadeIn = new List<Renderer>();
            for (int i = 0; i < pages.Length; i++) {
                if (i != currentPage) {
                    fadeIn.Add(pages[i].button.renderer);
                }
            }
            dropDown = 1;
            // Turning off the background collider keeps a click on it from starting the opening
            // again mid-animation.
            dropDownBG.collider.enabled = false;
            float frac = 0;
            float progress = 0;
            sPos = dropDownBG.localPosition;
            kPos = new Vector3(sPos.x,-3,sPos.z);
            sPos2 = firstButton.localPosition;
            kPos2 = new Vector3(sPos2.x,9.4f,sPos2.z);
            sPos3 = indicator1.localPosition;
            // Target height is 8.7 minus 2.2 per page, e.g. 4.3 on page 2, and the two indicators
            // move toward each other by indicatorOffset.
            kPos3 = new Vector3(sPos3.x+pages[currentPage].indicatorOffset, 8.7f - 20 * (float)(0.03 * currentPage) - 20 * (float)(0.08 * currentPage), sPos3.z);
            sPos4 = indicator2.localPosition;
            kPos4 = new Vector3(sPos4.x - pages[currentPage].indicatorOffset, 8.7f - 20 * (float)(0.03 * currentPage) - 20 * (float)(0.08 * currentPage), sPos4.z);
            // Each phase lasts 0.3 seconds of Utilities.deltaTime. frac is computed before
            // progress grows, so the first frame draws frac 0, and the loop exits after a frame
            // with frac at or past 1. Vector3.Lerp clamps any overshoot.
            while (!(frac >= 1 || dropDown != 1)) {
                frac = progress / 0.3f;
                dropDownBG.localPosition = Vector3.Lerp(sPos,kPos,frac);
                firstButton.localPosition = Vector3.Lerp(sPos2,kPos2,frac);
                indicator1.localPosition = Vector3.Lerp(sPos3,kPos3,frac);
                indicator2.localPosition = Vector3.Lerp(sPos4,kPos4,frac);
                Vector3 angles1 = indicator1.localEulerAngles;
                angles1.z = Mathf.LerpAngle(0,90,frac);
                indicator1.localEulerAngles = angles1;
                Vector3 angles2 = indicator2.localEulerAngles;
                angles2.z = Mathf.LerpAngle(0,270,frac);
                indicator2.localEulerAngles = angles2;
                progress += Utilities.deltaTime;
                yield return null;
            }
            // Skipped if ChangePage interrupted the opening; otherwise every button becomes
            // clickable before the fade starts.
            if (dropDown == 1) {
                frac = 0;
                progress = 0;
                for (int j = 0; j < pages.Length; j++) {
                    pages[j].button.collider.enabled = true;
                }
            }
            while (!(frac >= 1 || dropDown != 1)) {
                frac = progress / 0.3f;
                foreach (Renderer r in fadeIn) {
                    Color col = r.material.color;
                    col.a = frac;
                    r.material.color = col;
                }
                progress += Utilities.deltaTime;
                yield return null;
            }
            if (dropDown == 1) {
                // Marks the dropdown fully open unless a closing run has already taken over.
                dropDown = 2;
            }
        } else {
            List<Renderer> fadeOut = new List<Renderer>();
            for (int k = 0; k < pages.Length; k++) {
                if (k != currentPage) {
                    fadeOut.Add(pages[k].button.renderer);
                }
            }
            // Setting state 3 stops any opening loops still running in another DropDown call.
            dropDown = 3;
            Color col2 = pages[currentPage].button.renderer.material.color;
            col2.a = 1;
            pages[currentPage].button.renderer.material.color = col2;
            float frac2 = 0;
            float progress2 = 0;
            while (!(frac2 >= 1 || dropDown != 3)) {
                frac2 = progress2 / 0.3f;
                foreach (Renderer r in fadeOut) {
                    Color col3 = r.material.color;
                    col3.a = 1 - frac2;
                    r.material.color = col3;
                }
                progress2 += Utilities.deltaTime;
                yield return null;
            }
            if (dropDown == 3) {
                frac2 = 0;
                progress2 = 0;
                // Start points are read from the current transforms, so a close that interrupts a
                // half-finished opening still animates smoothly from wherever things stopped. The
                // targets match the closed layout Setup uses.
                sPos = dropDownBG.localPosition;
                kPos = new Vector3(sPos.x,10,sPos.z);
                sPos2 = firstButton.localPosition;
                kPos2 = new Vector3(sPos2.x,10 + 20 * (float)(0.03 * (currentPage - 1)) + 20 * (float)(0.08 * currentPage),sPos2.z);
                sPos3 = indicator1.localPosition;
                kPos3 = new Vector3(-6,8,sPos3.z);
                sPos4 = indicator2.localPosition;
                kPos4 = new Vector3(6,8,sPos4.z);
            }
            while (!(frac2 >= 1 || dropDown != 3)) {
                frac2 = progress2 / 0.3f;
                dropDownBG.localPosition = Vector3.Lerp(sPos,kPos,frac2);
                firstButton.localPosition = Vector3.Lerp(sPos2,kPos2,frac2);
                indicator1.localPosition = Vector3.Lerp(sPos3,kPos3,frac2);
                indicator2.localPosition = Vector3.Lerp(sPos4,kPos4,frac2);
                Vector3 angles1 = indicator1.localEulerAngles;
                // Rotates the indicators back from 90 and 270 to 0, undoing the opening turn.
                angles1.z = Mathf.LerpAngle(90,0,frac2);
                indicator1.localEulerAngles = angles1;
                Vector3 angles2 = indicator2.localEulerAngles;
                angles2.z = Mathf.LerpAngle(270,0,frac2);
                indicator2.localEulerAngles = angles2;
                progress2 += Utilities.deltaTime;
                yield return null;
            }
            // If a new opening set the state to 1 during this close, the state is left alone.
            if (dropDown == 3) {
                dropDown = 0;
            }
        }
    }
}
