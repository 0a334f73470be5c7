/*
 * Joins Drags and Drops. When a registered Drag is released it leaves the Drop it sat on; if it
 * overlaps a free registered Drop (the nearest, when several), it is placed there and OnDrop is
 * raised, otherwise OnRelease is raised and the listener decides where it goes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edu
{
    public class DragAndDrop : MonoBehaviour
    {
        public event Action<Drag, Drop> OnDrop;
        public event Action<Drag> OnRelease;

        private List<Drag> drags = new List<Drag>();
        private List<Drop> drops = new List<Drop>();

        public void AddDrag(Drag drag)
        {
            if (drags.Contains(drag))
                return;
            drags.Add(drag);
            drag.ForwardDragEnd += () => release(drag);
        }

        public void AddDrop(Drop drop)
        {
            if (!drops.Contains(drop))
                drops.Add(drop);
        }

        // Empties every drop, so that all of them take drags again.
        public void ResetDrags()
        {
            drops.RemoveAll(d => d == null);
            foreach (Drop drop in drops)
                drop.ClearDrag();
        }

        private void release(Drag drag)
        {
            if (drag.LastDrop != null && drag.LastDrop.CurrentDrag == drag)
                drag.LastDrop.ClearDrag();

            Drop target = findDrop(drag);
            if (target != null)
            {
                target.SetDrag(drag);
                if (OnDrop != null)
                    OnDrop(drag, target);
            }
            else if (OnRelease != null)
            {
                OnRelease(drag);
            }
        }

        private Drop findDrop(Drag drag)
        {
            Drop nearest = null;
            float nearestDistance = float.MaxValue;
            drops.RemoveAll(d => d == null);
            foreach (Drop drop in drops)
            {
                if (!drop.isActiveAndEnabled || !drop.Available || !drop.CheckClose(drag))
                    continue;
                float distance = Vector3.Distance(drop.transform.position, drag.transform.position);
                if (distance < nearestDistance)
                {
                    nearest = drop;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
    }
}
