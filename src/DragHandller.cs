/*
 * Turns mouse or touch input on a 2D card table into card drags, taps and drops. Update does
 * nothing while the table is minimized. While dragging is turned off, it only lets a card click
 * unfold the player's cards. Otherwise it moves any dragged card and then reads press and release.
 * A press on a pickable, non-tweening card records the pointer offset, the start position and the
 * sorting order, then lifts the card to the top layer. On release, a small pointer movement counts
 * as a tap and goes to OnClick; a larger one goes to OnDragComplete, which drops the card on the
 * nearer pile within MINIMUM_DISTANCE_FOR_DROP or hands it back to InGameManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DragHandller: MonoBehaviour{

    /// <summary>
    /// Start and most other methods dereference this with the null-forgiving operator, so an
    /// unassigned reference throws as soon as Start runs.
    /// </summary>
    [SerializeField] private GamePlayManager? _GamePlayManager;
    bool isDrag;
    private Card? draggingObject;
    /// <summary>
    /// Card position minus the world press point, added back every frame so the card keeps its grip
    /// point instead of snapping its centre to the pointer.
    /// </summary>
    private Vector3 distanceBetweenTouchAndDrag;
    private Camera? cam;
    /// <summary>
    /// Restored on a tap and passed to OnCardDragComplete when a drop reaches no pile.
    /// </summary>
    private Vector3 cardInitialPos = Vector3.zero;
    /// <summary>
    /// Screen-space pixels, compared on release against MAX_MOVEMENT_FOR_DRAG to tell a tap from a
    /// drag.
    /// </summary>
    private Vector3 touchStartPos = Vector3.zero;
    /// <summary>
    /// Only PutCard enables pile highlighting and pile drops; with NULL, pile taps only show the
    /// wait-for-turn message.
    /// </summary>
    public PlayerAction playerAction ;
    private Transform? discardedCard;
    private Transform? finishCard;
    private float distanceBetweenInitialCardPosAndDiscardedCard = 0;
    /// <summary>
    /// The card's sorting order before it is lifted to TOP_CARD_LAYER, put back when a tap ends the
    /// press.
    /// </summary>
    private int cardInitialOrderInLayer = 0;
    private bool isMinimized = false;
    /// <summary>
    /// Written inverted by ToggleDragging, so ToggleDragging(false) switches Update to
    /// CheckDropClick only.
    /// </summary>
    [SerializeField] private bool isAvoidDragging;
    /// <summary>
    /// World units, measured from the pointer, not from the card, to each pile's transform.
    /// </summary>
    private const float MINIMUM_DISTANCE_FOR_DROP = 2f;

    public void Minimize(bool value){
        isMinimized = value;
    }    
    private void Start()
    {
        cam = Camera.main;
        // Pile transforms are cached once; tableCards is indexed by the integer value of the
        // CardType enum.
        discardedCard = _GamePlayManager!.InGameManager!.tableCards[(int)CardType.DiscardedCard].transform;
        finishCard = _GamePlayManager.InGameManager.tableCards[(int)CardType.FinishCard].transform;
    }

    private void Update()
    {
       
        if(isMinimized){
            return;
        }

        if (isAvoidDragging)
        {
            CheckDropClick();
            return;
        }

        

        // The card is moved before CheckInput, so on the release frame it sits at the final
        // pointer position before the drop is judged.
        if (isDrag)
            UpdateObjectPos();
        CheckInput();

    }

    private void UpdateObjectPos()
    {
        if (draggingObject != null)
        {
            Vector3 touchCurrentPos = GetWorldPos(Input.mousePosition);            
            draggingObject.gameObject.transform.position = touchCurrentPos + distanceBetweenTouchAndDrag;
            CheckNearestCardDestination();
        }
    }

    /// <summary>
    /// Highlights the pile a release would hit. Example: discard 1.5 and finish 1.0 highlights
    /// finish, and discard 1.5 and finish 1.5 highlights discard. When both are beyond 2,
    /// DiscardedCard is passed with an extra true flag.
    /// </summary>
    private void CheckNearestCardDestination()
    {
        if(playerAction == PlayerAction.PutCard){
            var cardPos = GetWorldPos(Input.mousePosition);
            var distanceWithDiscarded = Vector3.Distance(cardPos,discardedCard!.position);
            var distanceWithFinish = Vector3.Distance(cardPos,finishCard!.position);

            if(distanceWithDiscarded <= MINIMUM_DISTANCE_FOR_DROP){
                if(distanceWithFinish < distanceWithDiscarded){
                    _GamePlayManager!.InGameManager!.ToggleCardHighLight(true,CardType.FinishCard);
                }else{
                    _GamePlayManager!.InGameManager!.ToggleCardHighLight(true,CardType.DiscardedCard);
                }
            }else if(distanceWithFinish <= MINIMUM_DISTANCE_FOR_DROP){
                if(distanceWithDiscarded < distanceWithFinish){
                    _GamePlayManager!.InGameManager!.ToggleCardHighLight(true,CardType.DiscardedCard);
                }else{
                    _GamePlayManager!.InGameManager!.ToggleCardHighLight(true,CardType.FinishCard);
                }
            }else {
                _GamePlayManager!.InGameManager!.ToggleCardHighLight(true,CardType.DiscardedCard,true);
            }
        }
    }

    private void CheckDropClick()
    {
         // Used only while dragging is turned off: no drag starts, and a click on a card unfolds
         // the player's cards only when IsUserBlock is true.
         if (Input.GetMouseButtonDown(0)) 
        {
            var clickedObject = PickObject();                       
            if (clickedObject != null && clickedObject.tag == "Card" && _GamePlayManager!.InGameManager!.IsUserBlock() )
            {
                var player = _GamePlayManager.InGameManager.GetMyPlayerObject();
                if(player != null)
                player.ToggleFoldCard(false);  
            }
        }
    }

    private void CheckInput()
    {
        if (Input.GetMouseButtonDown(0)) 
        {
            // Cleared first, so a press that misses every card leaves nothing to drop on release.
            draggingObject  = null;
            touchStartPos = Input.mousePosition;     
            var clickedObject = PickObject();            
            if (clickedObject != null && clickedObject.tag == "Card")
            {
                // A card still being animated can't be grabbed; returning here leaves
                // draggingObject null and isDrag unchanged.
                if (DOTween.IsTweening(clickedObject.transform))
                {                    
                    return;
                }
                    
                draggingObject = clickedObject.GetComponent<Card>();
                // The world-space press point; the touchStartPos field keeps the screen-space press
                // point for the tap test on release.
                Vector3 touchWorldPos = GetWorldPos(Input.mousePosition);
                // Example: a card at (1, 0) pressed at (1.2, -0.5) gives an offset of (-0.2, 0.5).
                distanceBetweenTouchAndDrag = draggingObject.gameObject.transform.position - touchWorldPos;
                cardInitialPos = draggingObject.gameObject.transform.position;
                distanceBetweenInitialCardPosAndDiscardedCard = Vector3.Distance(draggingObject.gameObject.transform.position,discardedCard!.position);  
                cardInitialOrderInLayer = draggingObject.GetSortingOrder();
                draggingObject.SetLayer(GameConstants.TOP_CARD_LAYER);
                isDrag = true;                               
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {               
           // A release within the pixel threshold of the press counts as a tap, even if a card was
           // picked up.
           if(Vector3.Distance(Input.mousePosition,touchStartPos) < GameConstants.MAX_MOVEMENT_FOR_DRAG){
                // Outside the player's action, while the socket game runs, tapping the stack or
                // the discard pile only shows a wait-for-turn message.
                if(playerAction == PlayerAction.NULL && _GamePlayManager!.SocketController!.GetSocketState() == SocketState.Game_Running ){
                    var tappedObject = PickObject();
                    if(tappedObject != null && tappedObject.tag == "CardsCat"){                       
                       _GamePlayManager!.InGameUiManager!.ShowWaitForTurnMessage(CardType.Stack);
                    }else if(tappedObject != null && tappedObject.tag == "DiscardCard"){
                       _GamePlayManager!.InGameUiManager!.ShowWaitForTurnMessage(CardType.DiscardedCard);
                    }
                }

                // A tap that grabbed a card puts it back with its old order, position and scale,
                // then clears the pile highlight.
                if(draggingObject != null){
                    draggingObject.SetLayer(cardInitialOrderInLayer);
                    draggingObject.gameObject.transform.position = cardInitialPos;
                    draggingObject.ResetScale();
                    draggingObject = null; 
                     _GamePlayManager!.InGameManager!.ToggleCardHighLight(false,CardType.DiscardedCard);
                }
                // Runs on every tap and picks again under the pointer, so tapping a card reaches
                // OnSelectCard.
                OnClick();
                
           }else if (draggingObject != null) 
            {
                OnDragComplete();   
                _GamePlayManager!.InGameManager!.ToggleCardHighLight(false,CardType.DiscardedCard);
            }
            
            // Cleared on every release, tap or drop alike.
            isDrag = false;
        }
    }

    /// <summary>
    /// Lets other code drop the reference to a card being taken away; isDrag may stay true, but
    /// UpdateObjectPos and the release path check for null.
    /// </summary>
    public void RemoveIfDragging(Card card){
        if(card == draggingObject){
            draggingObject = null;
        }
    }    
   /// <summary>
   /// Judges the drop by the pointer position at release, with the same nearer-pile choice as the
   /// highlight. Any drop that reaches no pile, or any drag outside PutCard, goes back through
   /// PlaceCard. draggingObject is always cleared at the end.
   /// </summary>
   public void OnDragComplete()
   {       
        if(playerAction == PlayerAction.PutCard){
       
            var cardPos = GetWorldPos(Input.mousePosition);
            var distanceWithDiscarded = Vector3.Distance(cardPos,discardedCard!.position);
            var distanceWithFinish = Vector3.Distance(cardPos,finishCard!.position);
            if(draggingObject != null){                
                 if(distanceWithDiscarded <= MINIMUM_DISTANCE_FOR_DROP){                    
                    if(distanceWithFinish < distanceWithDiscarded){
                        OnClickOnCard(CardType.FinishCard,draggingObject);
                    }else{
                        OnClickOnCard(CardType.DiscardedCard,draggingObject);
                    }
                }else if(distanceWithFinish <= MINIMUM_DISTANCE_FOR_DROP){                      
                    if(distanceWithDiscarded < distanceWithFinish){
                        OnClickOnCard(CardType.DiscardedCard,draggingObject);
                    }else{                       
                        OnClickOnCard(CardType.FinishCard,draggingObject);
                    }
                }else {
                    PlaceCard(draggingObject,cardInitialPos,cardInitialOrderInLayer);                                                
                }
            }
            
        }else if(draggingObject != null){
            PlaceCard(draggingObject,cardInitialPos,cardInitialOrderInLayer);                                    
        }

        draggingObject  = null;
   }

   /// <summary>
   /// Does nothing when InGameManager is null, which leaves the card where the drag left it.
   /// </summary>
   private void PlaceCard(Card card,Vector3 cardPos,int cardInitialLayer){        
     if(_GamePlayManager!.InGameManager != null){
         _GamePlayManager.InGameManager.OnCardDragComplete(card,cardPos,cardInitialLayer);
     }
   }



    /// <summary>
    /// Pile taps only count while an action is pending; a card tap is always passed to OnSelectCard
    /// with the current action.
    /// </summary>
    public void OnClick()
    {
        var tappedObject = PickObject();
        if (tappedObject != null)
        {
            if (playerAction != PlayerAction.NULL)
            {
                if (tappedObject.tag == "CardsCat")
                {                    
                    OnClickOnCard(CardType.Stack);
                }
                else if(tappedObject.tag == "DiscardCard")
                {
                    OnClickOnCard(CardType.DiscardedCard);
                }                

            }         
            if (tappedObject.tag == "Card" )
            {
                if(_GamePlayManager!.InGameManager != null)
                {
                    _GamePlayManager.InGameManager.OnSelectCard(tappedObject.GetComponent<Card>(), playerAction);
                }
            }
          

        }
    }


    /// <summary>
    /// Checks if any colliders are present
    /// </summary>
    /// <returns>The Object clicked on</returns>
    private GameObject PickObject()
    {

        // A raycast with a zero direction returns the collider under the point itself.
        Vector2 target = GetWorldPos(Input.mousePosition);
        //Check if any colliders are present
        RaycastHit2D hit = Physics2D.Raycast(target, Vector2.zero);
        if (hit.collider != null)
        {
            // A submitted card that is not tweening can't be picked; a submitted card still
            // tweening is returned.
            if (hit.collider.gameObject.tag == "Card" && !DOTween.IsTweening(hit.collider.transform))
            {
                if (hit.collider.gameObject.GetComponent<Card>().ISSubmited())
                    return null;
            }

            return hit.collider.gameObject;
        }


        return null;
    }

    /// <summary>
    /// Finds the worldspace coordinates according to the screen resolution
    /// </summary>
    /// <param name="pos">Mouse clicked position</param>
    /// <returns>converted worldspace position</returns>
    private Vector3 GetWorldPos(Vector3 pos)
    {
        // Sets the depth to the camera's distance to the z = 0 plane, so a camera at z = -10 gives
        // 10. The result is then flattened onto z = 0.
        pos.z =cam.transform.position.z * -1;
         pos = cam.ScreenToWorldPoint(pos);
        pos.z = 0;
        return pos;
    }

    public void SetPlayerAction(PlayerAction currentPlayerAction){        
            this.playerAction = currentPlayerAction;
    }

    

    /// <summary>
    /// Forwards to OnPlayerActionCompleted only when both the action and the card type are
    /// non-NULL; otherwise it only logs an error. card stays null for pile taps.
    /// </summary>
    public void OnClickOnCard(CardType cardType,Card? card = null)
    {
        if (this.playerAction != PlayerAction.NULL && cardType != CardType.NULL)
        {
            this._GamePlayManager!.InGameManager!.OnPlayerActionCompleted(playerAction, cardType,card);
        }
        else
        {
            Debug.LogError("Player Action or cardTypr not valid = " + playerAction + " cardType = " + cardType);
        }



    }

    public void ToggleDragging(bool isShow){
        isAvoidDragging = !isShow;
    }    
    
    /// <summary>
    /// Null whenever no drag is in progress.
    /// </summary>
    public Card? GetDraggingCard(){
        return draggingObject;
    }

}
