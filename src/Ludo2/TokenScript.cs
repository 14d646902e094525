/*
 * Runs one Ludo token: it tracks how far the token has walked along its owner's waypoint path,
 * decides whether a dice roll lets it move, animates the walk with DOTween coroutines, and sends
 * it back home when it is captured. PlayerScript supplies the waypoints, the dice result and turn
 * completion, and InGameManager reports which tokens stand on a shared board cell. The
 * isMovingToken and isMovingTokenToHome flags are shared by the coroutines, ValidatePos, SetPos
 * and StopGame: clearing them makes a running walk skip its remaining steps, and while either is
 * set, server position corrections are ignored. Init must run first, because it caches the sprites
 * and the home position.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ludo2
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class TokenScript : MonoBehaviour
    {
        /// <summary>
        /// Step count along the owner's path: 0 means at home, and a value n of 1 or more means the
        /// token stands on waypoint n-1, because the walk moves to wayPoints[currentPos] and then
        /// increments.
        /// </summary>
        [SerializeField]
        private int currentPos=0;  // current pos on the Path 

        SpriteRenderer tokenSprite, activeTokenEffectSprite;

        /// <summary>
        /// A token whose step count reaches this value has finished in OnStopMoving, and
        /// CheckMovableToken rejects any roll that would carry it past this value.
        /// </summary>
        public const int END_POS = 57;

        /// <summary>
        /// Holds the same transform as tokenSprite, and the win and safe animations reset it to the
        /// cached animatorInitialPos and animatorInitialScale.
        /// </summary>
        private Transform tokenActiveJumpEffectAnimator;

        private Vector3 animatorInitialPos, animatorInitialScale;

        /// <summary>
        /// World position captured in Init. CheckMovableToken compares against it to tell whether
        /// the token is still at home, and the return-home and ValidatePos code move the token back
        /// to it.
        /// </summary>
        private Vector3 initialPos;  // my home pos

        private PlayerScript parentPlayerScript;
        private int tokenId;
        private bool canMoveThisToken = false;
        /// <summary>
        /// In quick mode, a token at step 52 with this flag set switches to the quick-mode waypoint
        /// array, and the flag is refreshed from the parent after every quick-mode step.
        /// </summary>
        private bool _isTokenOnQuickModePath = false;
     
        public bool IsTokenQuickModePath()
        {
            return _isTokenOnQuickModePath;
        }

        public void SetTokenOnQuickModePath(bool isTrue)
        {
            _isTokenOnQuickModePath = isTrue;
        }

        /// <summary>
        /// Set in Init and read during the normal walk to tint each splash dot. Any colour other
        /// than blue, red or green falls through to the last colour.
        /// </summary>
        public BoardColors? tokenColor_static;
        /// <summary>
        /// Expects a child named "Token" with a SpriteRenderer, and under it an "ActiveTokenEffect"
        /// child. If either is missing, the Find and GetComponent chain throws. The token starts on
        /// sorting order 10 with no highlight.
        /// </summary>
        public void Init(PlayerScript tokenGroupScript,Sprite sprite,int tokenIdToAssign,BoardColors tokenColor)
        {
            tokenColor_static = tokenColor;
            tokenId = tokenIdToAssign;
            parentPlayerScript = tokenGroupScript;
            tokenSprite = transform.Find("Token").gameObject.GetComponent<SpriteRenderer>();
            tokenActiveJumpEffectAnimator = tokenSprite.transform;
            animatorInitialPos = tokenSprite.transform.localPosition;
            animatorInitialScale = tokenSprite.transform.localScale;
            activeTokenEffectSprite = tokenSprite.gameObject.transform.Find("ActiveTokenEffect").GetComponent<SpriteRenderer>();
            tokenSprite.sprite = sprite;

            // This must be captured before the token ever moves, because "at home" is later
            // detected by comparing against this position.
            initialPos= transform.position;

            SetLayer(10);
            ToggleMovableToken(false);

        }

       
        

        /// <summary>
        /// The face value is (int)diceNumber + 1. A SIX allows a move from home or from any step up
        /// to 51, or up to 52 on the quick path. Any other roll needs the token off home and must
        /// not overshoot END_POS. For example, step 54 with a 3 gives 57 and is allowed, while a 4
        /// gives 58 and is rejected.
        /// </summary>
        public bool CheckMovableToken(DiceNumber diceNumber)
        {
            if (diceNumber == DiceNumber.SIX)
            {
                if (parentPlayerScript.isQuickMode() && _isTokenOnQuickModePath && currentPos <= 52) {
                    ToggleMovableToken(true);
                    return true;
                } else if(currentPos <= 51)
                {
                    ToggleMovableToken(true);
                    return true;
                }
            

            }
            else if (transform.position != initialPos)
            {
                if(currentPos +( ((int)diceNumber)+1) <= END_POS )
                {
                    ToggleMovableToken(true);
                    return true;
                }
            }

            ToggleMovableToken(false);
            return false;
        }

        /// <summary>
        /// Sets the flag that IsActive reads and shows or hides the highlight. Showing it also
        /// tweens the scale back to 1.
        /// </summary>
        public void ToggleMovableToken(bool isShow)
        {
            canMoveThisToken = isShow;
            activeTokenEffectSprite.gameObject.SetActive(isShow);
           
            if (isShow)
            {
                ResetScale();
            }
        }

        public bool IsActive() //to check move for this Token or not 
        {
            return  canMoveThisToken ;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads (IsActive &amp;&amp; IsMe) ||
        /// isMoveThroughScript, so scripted moves skip both the active check and the ownership
        /// check. After the walk starts, the parent clears the highlight on its tokens. The move
        /// event is sent only in networked modes and only for the local player.
        /// </summary>
        public void OnClickOnToken(bool isMoveThroughScript=false)
        {
            Debug.Log("move Token calling");
            if (IsActive() && GetParentScript().IsMe() || isMoveThroughScript) // called only if it is my playerGroup Turn
            {
                StartMoving();
                parentPlayerScript.ToggleMovableToken(false, 0);
                // send event to server
                if (GlobalGameManager.instance.GetRoomDetails().gameMode != GameMode.OFFLINE &&
                    GlobalGameManager.instance.GetRoomDetails().gameMode != GameMode.LOCAL_PLAYER
                    && parentPlayerScript.IsMe())
                {
                    SocketController.instance.SendTokenMoveEvent("active", tokenId);
                }
            }
        }

        /// <summary>
        /// Does nothing while a walk is running. For the local player, the chosen token is first
        /// passed to AIManager together with the token stats for the current roll. The number of
        /// steps is the dice enum value plus 1.
        /// </summary>
        void StartMoving()
        {
            if (!isMovingToken)
            {
                if (GetParentScript().IsMe())
                {
                    MovableTokensData movableTokensData = AIManager.instance.GetTokenStats(GetParentScript(), GetParentScript().GetDiceResult());
                    if (movableTokensData != null)
                    {
                        AIManager.instance.LearnPlayerAction(movableTokensData, this);
                    }
                }


                StartCoroutine(WaitAndMoveTokenForwardSide((int)(GetParentScript().GetDiceResult()) + 1));  // move the current Token Object 
            }
        }

        bool isMovingTokenToHome = false;
        bool isMovingToken = false;


        /// <summary>
        /// A token leaving home always takes exactly one step, onto waypoint 0, whatever the roll.
        /// Otherwise each iteration waits one frame, tweens to wayPoints[currentPos] and then
        /// increments. For example, step 10 with a roll of 3 visits waypoints 10, 11 and 12 and
        /// ends at step 13.
        /// </summary>
        IEnumerator WaitAndMoveTokenForwardSide( int stepsToMove)
        {

            GlobalGameManager.instance.tokenmoving = true;
            GameConstants.POS_VALIDATE_DELAY = (0.9f);
            if (currentPos==0)
            {
                stepsToMove = 1;
            }
            // The quick-mode array is used only when the walk starts at step 52 with the
            // quick-path flag set. Every other walk uses the normal waypoints.
            bool isQuick = GetParentScript().isQuickMode();
            isMovingToken = true;
            WayPoint[] wayPoints;
            if (isQuick)
            {           
                  if (currentPos == 52 && _isTokenOnQuickModePath)
                {
                    wayPoints = GetParentScript().GetQickModeWayPoints();
                    
                } else 
                {
                    wayPoints = GetParentScript().GetWayPoint();
                }
              
            } else
            {
                wayPoints = GetParentScript().GetWayPoint();
            }
           
            for (int i=0; i<stepsToMove; i++)
            {
                yield return new WaitForEndOfFrame();
               
                transform.localScale = Vector3.one * 6.4f;
                if (isMovingToken)
                {
                    if (isQuick)
                    {
                        // On the quick path, reaching the end of the array wraps the step count to
                        // 0, so the walk continues from the array's first entry.
                        if (currentPos ==wayPoints.Length && _isTokenOnQuickModePath)
                        {
                            currentPos = 0;
                        }
                        // Steps that fall outside the array move nothing, but the loop still uses
                        // up the iteration.
                        if (currentPos >= 0 && currentPos < wayPoints.Length)
                        {
                            Vector3 pos = wayPoints[currentPos].pos;
                            SoundManager.instance.PlaySound(Sounds.TokenMove);
                            transform.DOMove(pos, (0.14f));
                            transform.localScale = Vector3.one * 0.9f; ;
                            yield return new WaitForSeconds(0.14f);
                            currentPos++;
                        }
                        _isTokenOnQuickModePath = GetParentScript().IsStillOnQuickModePath();
                    }
                    else
                    {
                        if (currentPos >= 0 && currentPos < wayPoints.Length)
                        {
                            Vector3 pos = wayPoints[currentPos].pos;
                            // Each waypoint that has a splash dot is revealed and tinted with this
                            // token's colour as the token passes over it.
                            if (wayPoints[currentPos].splash_dot != null)
                            {
                                wayPoints[currentPos].splash_dot.gameObject.SetActive(true);
                               BoardColors? tokencolor = tokenColor_static;                           
                                    if (tokencolor == BoardColors.BLUE)
                                    {
                                        wayPoints[currentPos].splash_dot.color = new Color(40f / 255, 175f / 255, 1f);
                                    }
                                    else if (tokencolor == BoardColors.RED)
                                    {
                                        wayPoints[currentPos].splash_dot.color = new Color(235f / 255, 50f / 255, 56f / 255);
                                    }
                                    else if (tokencolor == BoardColors.GREEN)
                                    {
                                        wayPoints[currentPos].splash_dot.color = new Color(138f / 255f, 189f / 255, 69f / 255);
                                    }
                                    else
                                    {
                                        wayPoints[currentPos].splash_dot.color = new Color(1f, 241f / 255, 18f / 255);
                                    }

                            }

                            SoundManager.instance.PlaySound(Sounds.TokenMove);

                           

                            // Bounce for each step: the move takes 0.22 s, the token grows to 1.15
                            // over 0.14 s, then it shrinks to 0.9. Only 0.08 s is waited after the
                            // shrink starts, so the next step begins before the shrink finishes.
                            transform.localScale = Vector3.one * 1f;
                            transform.DOMove(pos, (0.22f));
                            Debug.Log("transform scale = "+ transform.localScale.x + transform.localScale.y + transform.localScale.z);
                              transform.DOScale(Vector3.one * 1.15f, (0.14f));  //increase size 
                            yield return new WaitForSeconds(0.14f);

                            Debug.Log("transform scale = " + transform.localScale.x + transform.localScale.y + transform.localScale.z);
                            transform.DOScale(Vector3.one * 0.9f, (0.22f));  //decrease size
                            yield return new WaitForSeconds(0.08f);
                           
                            Debug.Log("transform scale = " + transform.localScale.x + transform.localScale.y + transform.localScale.z);

                            currentPos++;
                        }
                    }
                }
            }

            // Only a walk that was not stopped early takes its sorting order from the final
            // waypoint and resolves the turn in OnStopMoving. A walk stopped through StopGame ends
            // without completing the turn.
            if (isMovingToken)
            {
                SetLayer(wayPoints[currentPos - 1].layer);

                yield return new WaitForSeconds(0.1f);
                OnStopMoving();
            } else
            {
                yield return new WaitForEndOfFrame();
            }

            // The flag is cleared after OnStopMoving, so IsTokenMoving still reports true while
            // the turn is being resolved.
            isMovingToken = false;
        }

        IEnumerator WaitAndMoveTokenAtHome()  //This method will move the token (gotkilled) or (stucked) to home if it already on the board and get hit from some other player
        {
            Debug.Log("moving back posWhereTokenOut = " + System.DateTime.Now);
            isMovingTokenToHome = true;
            SoundManager.instance.PlaySound(Sounds.TokenKill);

            
            // The return always walks back along the normal waypoints, from currentPos-1 down to
            // 0, taking 0.03 s per step. For example, step 5 visits waypoints 4, 3, 2, 1 and 0.
            // Clearing isMovingTokenToHome stops the remaining steps.
            WayPoint[] wayPoints = GetParentScript().GetWayPoint();
            for (int i = currentPos - 1; i >= 0; i--)
            {
                if (isMovingTokenToHome)
                {
                    currentPos = i;
                   
                    Vector3 pos = (wayPoints[i].pos);
                   transform.DOMove(pos, 0.02f);

                    yield return new WaitForSeconds(0.03f);
                   
                }
            }
            if (isMovingTokenToHome)
            {
                
                Debug.Log("moving back Home = " + System.DateTime.Now);
                SetLayer(10);
                currentPos = 0;
                // The step count is reset to 0 in every case, but in timer games the token is not
                // tweened to initialPos, so it stays on waypoint 0.
                if (!GlobalGameManager.instance.istimer_game)
                {
                    this.transform.DOMove(initialPos, 0.02f);
                }
                yield return new WaitForSeconds(0.02f);
                ResetScale();
            } else
            {
                yield return new WaitForEndOfFrame();
            }
            isMovingTokenToHome = false;
        }

        /// <summary>
        /// The guard stops a second return from starting while one is already running.
        /// </summary>
        public void OnGotKilled() {
            if (!isMovingTokenToHome)
            {
                StartCoroutine(WaitAndMoveTokenAtHome());
            }
        }

/// <summary>
/// Two seconds after a finish in a timer game, this hides the home particle and plus-point objects
/// and stops the sound that OnStopMoving started.
/// </summary>
public IEnumerator desable_tocken_winanimation()
    {
        yield return new WaitForSeconds(2f);

        InGameManager.instance.home_partical_animnation.SetActive(false);
        InGameManager.instance.home_plus_point_animnation.SetActive(false);
        InGameManager.instance.home_plus_point_animnation.GetComponent<AudioSource>().Stop();

    }

        /// <summary>
        /// Resolves the end of a walk in one of three ways: a finish at END_POS or beyond, a
        /// capture on a non-safe shared-track square, or plain turn completion. Each branch calls
        /// OnTurnCompleted exactly once.
        /// </summary>
        void OnStopMoving()
        {
            if (currentPos >= END_POS)
            {


                GetParentScript().OnTurnCompleted(false, true, false);
                SoundManager.instance.PlaySound(Sounds.TokenPass);

                InGameManager.instance.ShowTokenWinAnimation();
                if (GlobalGameManager.instance.istimer_game) {
                    InGameManager.instance.home_partical_animnation.SetActive(true);
                    InGameManager.instance.home_plus_point_animnation.SetActive(true);
                    InGameManager.instance.home_plus_point_animnation.GetComponent<Animator>().Play("animate");
                    InGameManager.instance.home_plus_point_animnation.GetComponent<AudioSource>().Play();
                    StartCoroutine(desable_tocken_winanimation());
                }
                return;
            } else if (currentPos < 52)  // if not reaching to the home then Killing Check will occur 
            {

                


                // Safe squares only play a sound, so nothing is captured there.
                if (!IsOnStopPoint())   // not a stop point, so enemy tokens here can be killed
                {

                    // The cell is looked up by global position, so tokens of other players whose
                    // own step counts differ can be found on the same square.
                    TokenScript[] enemyTokenOnMyPosition = InGameManager.instance.GetTokensAtPos(GetGlobalPos());




                    //FIND OUT KILLED STOP TOKEN
                    var temp_list_img = new List<TokenScript>();
                    int other_color_count = 0;
                    // Only tokens owned by a different PlayerScript are collected. The count and
                    // the list always grow together.
                    for (int i = 0; i < enemyTokenOnMyPosition.Length; i++)
                    {
                        if ((enemyTokenOnMyPosition[i].GetParentScript() != GetParentScript()))
                        {
                            temp_list_img.Add(enemyTokenOnMyPosition[i]);
                            other_color_count += 1;
                        }

                    }
                    Debug.LogError("killed token count = " + temp_list_img.Count + "TAOKEAN COUNTa = " + other_color_count);

                    // Exactly two opposing tokens on the cell block the capture. With 3, the list
                    // is trimmed to its first entry, so only one token is sent home. With 1, or
                    // with 4 or more, every listed token is sent home.
                    if (temp_list_img.Count > 0 && temp_list_img.Count  != 2)
                    {
                        if (temp_list_img.Count == 3)
                        {
                            temp_list_img.RemoveAt(2);
                            temp_list_img.RemoveAt(1);
                        }

                        Debug.LogError("killed token count = " + temp_list_img.Count +"TAOKEAN COUNTa = " +other_color_count );
                        // The turn is completed with true before the capture coroutine starts.
                        GetParentScript().OnTurnCompleted(true);
                        StartCoroutine(WaitAndShowKillingAnimation(tokenActiveJumpEffectAnimator.transform, temp_list_img, Camera.main.transform));

                        return;

                    }

                } else {
                    SoundManager.instance.PlaySound(Sounds.TokenSafeArea);

                }

            }


            // Reached in the home lane (steps 52 to 56), on safe squares, on cells with no
            // opposing tokens, and on cells with exactly two.
            GetParentScript().OnTurnCompleted(false, false, false);
        }


        /// <summary>
        /// Adds the player's offset to the step count and wraps once past 52. For example, step 45
        /// with an offset of 13 gives 58, which wraps to 6. At home (step 0) or in the home lane
        /// the result is -1.
        /// </summary>
        public int GetGlobalPos()   //get the global pos → 1 to 52, -1 if not on the shared track
        {
            if (currentPos == 0 || currentPos > 51)        // 0 means still at home, above 51 means in the home lane
            {
                return -1;
            }

            int globalValue = currentPos + GetParentScript().GetGlobalValue();

            if (globalValue > 52)
            {
                globalValue = globalValue - 52;
            }

            return globalValue;
        }

        public int GetCurrentPos()
        {
            return currentPos;
        }

        public PlayerScript GetParentScript()
        {
            return parentPlayerScript;
        }


        /// <summary>
        /// Any negative argument, including the default, means the current step is checked. The
        /// listed squares are relative to the owning player's path, not global. Home-lane steps are
        /// always safe, and step 0 is not.
        /// </summary>
        public bool IsOnStopPoint(int pos=-10)
        {
            if(pos < 0)
            {
                pos = currentPos;
            }
            if(pos> 51)  // tokens in the home lane are always safe
            {
                return true;
            }
            switch(pos)
            {
                case 1:
                case 9:
                case 14:
                case 22:
                case 27:
                case 35:
                case 40:
                case 48:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsInHomeLane()
        {
            if (currentPos > 51)
            {
                return true;
            }

            return false;
        }

        public void ResetTurn()
        {
            ToggleMovableToken(false);
        }

        /// <summary>
        /// The highlight's order depends on the token's order. When the PlayerPrefs "tokennumber"
        /// is 2, the highlight's first child draws one above the token. Otherwise the highlight
        /// itself draws one below.
        /// </summary>
        public void SetLayer(int layerIndex)
        {
            tokenSprite.sortingOrder = (layerIndex);
           
            
            if (PlayerPrefs.GetInt("tokennumber") == 2)
            {
                activeTokenEffectSprite.transform.GetChild(0).transform.GetComponent<SpriteRenderer>().sortingOrder = (layerIndex + 1);
            } else
            {
                activeTokenEffectSprite.sortingOrder = (layerIndex-1);
            }
           
        }

        public int Getlayer()
        {
            // Before Init has cached the sprite, this reports 0.
            if (tokenSprite == null)
            {
                return 0;
            }
            return tokenSprite.sortingOrder;
        }

        /// <summary>
        /// Ignored while the token is returning home, so the return tweens are not overridden.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            if (!isMovingTokenToHome)
            {
                transform.DOMove(pos, 0.2f);
            }

        }

        public void SetScale(float scale)
        {
            // Ease.OutBack overshoots slightly before settling on the target scale.
            transform.DOScale(scale, 0.2f).SetEase(Ease.OutBack);
        }

        public void ResetScale()
        {
            transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        }

        public bool IsTokenMoving()
        {
            if(isMovingToken || isMovingTokenToHome)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Applies an externally supplied step count, but only while idle, and snaps the token
        /// without a tween. Values of 0 or less are clamped to 0 and send the token to initialPos.
        /// A positive n places the token on normal waypoint n-1. A positive value beyond the array
        /// still updates currentPos but leaves the transform where it is.
        /// </summary>
        public void ValidatePos(int updatedPos)
        {
            if (IsTokenMoving())
            {
                return;
            }
            if (currentPos != updatedPos)
            {
                currentPos = updatedPos;

                if (currentPos <= 0)
                {
                    if (currentPos < 0)
                        currentPos = 0;
                    transform.position = initialPos;
                 
                    ResetScale();
                }
                else
                {
                    WayPoint[] wayPoints = GetParentScript().GetWayPoint();

                    if ((currentPos >= 0 && currentPos - 1 < wayPoints.Length))
                    {


                        transform.position = wayPoints[currentPos - 1].pos;
                        SetLayer(wayPoints[currentPos - 1].layer);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing both flags makes any running walk skip its remaining steps and end without
        /// OnStopMoving.
        /// </summary>
        public void StopGame()
        {
            isMovingToken = isMovingTokenToHome = false;
        }

        /// <summary>
        /// Parks the token far off-board and resets its step count, so GetGlobalPos then returns
        /// -1.
        /// </summary>
        public void OnPlayerLeft()
        {
            transform.position = Vector3.one * 1000f;
            currentPos = 0;
        }

        /// <summary>
        /// Each killed token's flag is cleared just before OnGotKilled, so that method's guard lets
        /// the return start. The return runs as a coroutine on the killed token itself.
        /// </summary>
        IEnumerator WaitAndShowKillingAnimation( Transform objectToAnimate ,List<TokenScript> killedToken, Transform camTransform)
        {
            for (int i = 0; i < killedToken.Count; i++)
            {
                killedToken[i].isMovingTokenToHome = true;
            }
            for (int i = 0; i < killedToken.Count; i++)
            {
                killedToken[i].isMovingTokenToHome = false;
                killedToken[i].OnGotKilled();
            }

            yield return new WaitForSeconds(0f);

        }

        /// <summary>
        /// Shakes the camera for 1 s while the object scales up by 1.3 and spins three full turns
        /// about Y, then scales back. At the end it restores the cached local position and scale of
        /// the token sprite.
        /// </summary>
        IEnumerator WaitAndShowWinAnimation(Transform objectToAnimate,  Transform camTransform)
        {
            float duratrion = 1f;
            
            Vector3 initialScale = objectToAnimate.localScale;
            camTransform.DOShakePosition(duratrion, 0.1f, 10, 50, false, true);
            objectToAnimate.DOScale(initialScale * 1.3f, duratrion/2);
            objectToAnimate.DORotate(Vector3.up * 360 * 3, duratrion, RotateMode.LocalAxisAdd);
            yield return new WaitForSeconds(duratrion / 2);
            objectToAnimate.DOScale(initialScale, duratrion / 2);
            yield return new WaitForSeconds(duratrion / 2);
            tokenActiveJumpEffectAnimator.transform.localScale = animatorInitialScale;
            tokenActiveJumpEffectAnimator.transform.localPosition = animatorInitialPos;
        }

        /// <summary>
        /// Punches the scale by 40% of its size for 1 s, then restores the cached local position
        /// and scale of the token sprite.
        /// </summary>
        IEnumerator WaitAndShowSafeAnimation(Transform objectToAnimate )
        {
            float duratrion = 1f;

            Vector3 initialScale = objectToAnimate.localScale;
            objectToAnimate.DOPunchScale(initialScale*0.4f, duratrion,10,0.2f);
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds( duratrion );          
            tokenActiveJumpEffectAnimator.transform.localScale = animatorInitialScale;
            tokenActiveJumpEffectAnimator.transform.localPosition = animatorInitialPos;
           
        }
    }
}
