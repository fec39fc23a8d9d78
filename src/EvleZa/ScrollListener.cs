using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvleZa
{
    /// <summary>
    /// Turns drags on its object into scroll movements, then keeps moving with inertia once the
    /// finger is lifted. Subclasses pick the axis in OnDragMovement.
    /// </summary>
    public abstract class ScrollListener : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Share of the velocity kept after one second of inertia, as in a Unity ScrollRect.
        /// </summary>
        public float decelerationRate = 0.135f;
        /// <summary>
        /// Below this speed, in canvas units per second, the inertia stops.
        /// </summary>
        public float minVelocity = 1f;

        /// <summary>
        /// Raised with each movement in canvas units, from a drag or from inertia.
        /// </summary>
        public event Action<float> OnScrollMoved;

        protected float m_fScaleFactor = 0f;
        protected float m_movement;
        protected float m_velocity;
        protected bool m_dragging;

        public virtual void OnBeginDrag(PointerEventData data)
        {
            m_dragging = true;
            m_velocity = 0f;
        }

        public virtual void OnDrag(PointerEventData data)
        {
            OnDragMovement(data);
            if (Time.deltaTime > 0f)
                m_velocity = m_movement / Time.deltaTime;
            Move(m_movement);
        }

        public virtual void OnEndDrag(PointerEventData data)
        {
            m_dragging = false;
        }

        protected virtual void Update()
        {
            if (m_dragging || m_velocity == 0f)
                return;

            m_velocity *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(m_velocity) < minVelocity)
            {
                m_velocity = 0f;
                return;
            }
            Move(m_velocity * Time.deltaTime);
        }

        /// <summary>
        /// Sets m_movement from the drag; the default follows the horizontal axis in screen pixels.
        /// </summary>
        protected virtual void OnDragMovement(PointerEventData data)
        {
            m_movement = data.delta.x;
        }

        public float GetVelocity()
        {
            return m_velocity;
        }

        /// <summary>
        /// Kills the inertia.
        /// </summary>
        public void Stop()
        {
            m_velocity = 0f;
        }

        protected void Move(float movement)
        {
            if (movement != 0f && OnScrollMoved != null)
                OnScrollMoved(movement);
        }
    }
}
