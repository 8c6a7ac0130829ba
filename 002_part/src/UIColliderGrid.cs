/*
 * Lays out the children of this grid object using each child's collider size as its step, so cells
 * of mixed size pack without gaps. The layout settings come from the inherited UIGrid fields.
 * Reposition runs once from Start. Any call made earlier only sets repositionNow, and Update
 * performs it on the next frame. After placing children it refreshes the scrollbars of an
 * enclosing UIDraggablePanel.
 */
using MeldavelMC.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Collider Grid")]
public class UIColliderGrid : UIGrid
{
    /// <summary>
    /// Stays false until Start runs, so Reposition calls made before then are deferred rather than
    /// run on an uninitialised object.
    /// </summary>
    private bool started = false;

    private void Start()
    {
        started = true;
        Reposition();
    }

    private void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Each placed child keeps its own local z and only has x and y overwritten.
    /// </summary>
    public void Reposition()
    {
        if (!started)
        {
            repositionNow = true;
            return;
        }

        Transform myTrans = transform;
        float x = 0f;
        float y = 0f;

        // The sorted branch places non-null children in name order along one line. It never wraps
        // and ignores panel softness and maxPerLine.
        if (sorted)
        {
            List<Transform> list = new List<Transform>();

            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (t)
                {
                    list.Add(t);
                }
            }
            list.Sort(SortByName);

            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                Transform t = list[i];
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

                t.localPosition = new Vector3(x, y, t.localPosition.z);

                Collider c = t.collider;
                // A child without a collider advances by the fixed cellWidth or cellHeight
                // instead. For example, a 40-wide collider moves the next item 40 to the right.
                float width = (c != null) ? c.bounds.size.x : cellWidth;
                float height = (c != null) ? c.bounds.size.y : cellHeight;

                if (arrangement == Arrangement.Horizontal)
                {
                    x += width;
                }
                else
                {
                    y -= height;
                }
            }
        }
        else
        {
            UIPanel panel = GetComponent<UIPanel>();

            // Under soft clipping, layout starts inset by the clip softness, with y negated
            // because rows grow downward.
            if (panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                x = panel.clipSoftness.x;
                y = -panel.clipSoftness.y;
            }

            int add_line = 0;
            float cell_width = 0f;
            float cell_height = 0f;

            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

                t.localPosition = new Vector3(x, y, t.localPosition.z);

                Collider c = t.collider;
                float width = (c != null) ? c.bounds.size.x : cellWidth;
                float height = (c != null) ? c.bounds.size.y : cellHeight;

                // Horizontally, the tallest item in the current row decides how far the next row
                // drops. For example, heights 10, 30 and 20 with maxPerLine 3 move y down by 30.
                // Vertically, the widest item in the column decides the shift.
                if (cell_width < width) cell_width = width;
                if (cell_height < height) cell_height = height;

                if (arrangement == Arrangement.Horizontal)
                {
                    x += width;

                    // The wrap happens after the item that brings add_line to maxPerLine. A
                    // maxPerLine of 0 never wraps.
                    if (++add_line >= maxPerLine && maxPerLine > 0)
                    {
                        add_line = 0;
                        x = panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness.x : 0f;
                        y -= cell_height;
                        cell_height = 0;
                    }
                }
                else
                {
                    y -= height;

                    if (++add_line >= maxPerLine && maxPerLine > 0)
                    {
                        add_line = 0;
                        y = panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip ? -panel.clipSoftness.y : 0f;
                        x += cell_width;
                        cell_width = 0f;
                    }
                }
            }
        }

        // Runs in both branches so the scroll range matches the new content extent.
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars(true);
    }
}
