/*
 * Base class for in-game tower and skill buttons. A subclass's Init calls InitDefault, which
 * stores the kind and type, wires ButtonAction, sets the icon and clears the timer. Refresh(true)
 * starts a cooldown that counts refreshTime down in 0.05 s steps and shrinks the timer fill.
 * CheckLock polls every 0.1 s and sets the lock flag through Lock. Refresh and Lock both end in
 * UpdateStatus, which enables the button only when the subclass's pressAllowed says so.
 */
namespace UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class GameButton : MonoBehaviour
    {
        //buttons
        public Button button;
        public Image timer;
        public Image icon;

        //kind
        protected ObjectKinds objectKind { get; private set; }
        protected int objectType { get; private set; }

        public abstract void Init(ObjectKinds kind, int type, bool disabled = false);
        protected void InitDefault(ObjectKinds kind, int type, bool disabled)
        {
            //set type
            objectKind = kind;
            objectType = type;

            //button
            if (button != null)
            {
                // InitDefault adds a listener each time it runs, so it should be called once per
                // button.
                button.onClick.AddListener(ButtonAction);
            }

            //icon
            if (icon != null)
            {
                icon.sprite = Icons.GetIcon(kind, type);
            }

            //timer
            if (timer != null)
            {
                timer.fillAmount = 0;
            }
        }

        protected abstract void ButtonAction();

        //refreshTime
        protected float refreshTime { get; set; }

        //flags
        protected bool locked { get; private set; }
        protected bool isRefreshing { get; private set; }

        /// <summary>
        /// Asking for a refresh while one is running does not start a second timer. Both branches
        /// end in UpdateStatus, so pressAllowed can take isRefreshing into account.
        /// </summary>
        public void Refresh(bool state = true)
        {
            //check if already refresing
            if (state && !isRefreshing)
            {
                isRefreshing = true;

                StartCoroutine(RefreshTimer());
            }
            else if (!state)
            {
                if (timer != null)
                {
                    timer.fillAmount = 0;
                }

                isRefreshing = false;
            }

            UpdateStatus();
        }

        IEnumerator RefreshTimer()
        {
            // The remaining time is copied at the start, while the fill divides by the current
            // refreshTime. With refreshTime 2, the fill is 0.75 after 0.5 s.
            float time = refreshTime;

            if (timer != null)
            {
                timer.fillAmount = 1;
            }

            // If the game finishes first, the loop ends without Refresh(false), so isRefreshing
            // stays true and the fill stays where it was.
            while (GameManager.gameState != GameStates.finished)
            {
                if (time > 0)
                {
                    if (timer != null)
                    {
                        timer.fillAmount = Mathf.Clamp((time) / refreshTime, 0, 1);
                    }

                    yield return new WaitForSeconds(0.05f);
                    
                    time -= 0.05f;
                }
                else
                {
                    // Refresh(false) clears the fill and flag and re-runs UpdateStatus, which ends
                    // the cooldown.
                    Refresh(false);
                    yield break;
                }
            }

            yield break;
        }

        public void Lock(bool state = true)
        {
            locked = state;

            UpdateStatus();
        }

        protected abstract bool pressAllowed { get; }
        public void UpdateStatus()
        {
            if (pressAllowed)
            {
                button.interactable = true;
            }
            else
            {
                button.interactable = false;
            }
        }

        public IEnumerator CheckLock(float leftLimit, float rightLimit)
        {
            while (GameManager.gameState != GameStates.finished)
            {
                // Only towers and skills are locked here. Other kinds keep whatever lock state
                // they had while the loop keeps waiting.
                if (objectKind == ObjectKinds.tower)
                {
                    Lock(PlayerPosLock(leftLimit, rightLimit) || TowerLock());
                }
                else if (objectKind == ObjectKinds.skill)
                {
                    Lock(PlayerPosLock(leftLimit, rightLimit) || Player.ExecutingSkill());
                }

                yield return new WaitForSeconds(0.1f);
            }

            yield break;
        }

        public bool PlayerPosLock(float leftLimit, float rightLimit)
        {
            float playerX = Player.GetPos().x;

            // The bounds are strict, so a player exactly on a limit counts as outside and the
            // button locks.
            if (playerX > leftLimit && playerX < rightLimit)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        bool TowerLock()
        {
            //player pos
            float playerX = Player.GetPos().x;

            //lock if player is inside tower's radius
            Dictionary<int, List<Transform>> list;

            // The lock applies when the player is strictly within towerWidth of any pooled tower's
            // x. With a tower at x = 5 and a width of 1, the lock holds for 4 < x < 6.
            if (ObjectPool.objectListTable.ContainsKey(ObjectKinds.tower) && ObjectPool.objectListTable.TryGet(ObjectKinds.tower, out list))
            {
                foreach (List<Transform> sublist in list.Values)
                {
                    foreach (Transform t in sublist)
                    {
                        if (playerX < t.position.x + Settings.towerWidth)
                        {
                            if (playerX > t.position.x - Settings.towerWidth)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
