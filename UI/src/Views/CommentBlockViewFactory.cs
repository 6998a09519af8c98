/*
 * Builds comment blocks from a prefab: instantiates and names it, runs Initialize, assigns the
 * plain and lift-up bubble sprites, shows the plain one and sizes the rect.
 */
using Managers;
using UnityEngine;

namespace Views
{
    public class CommentBlockViewFactory : Manager
    {

        public GameObject CommentBlockViewPrefab;

        public override void Initialize()
        {
        }

        public CommentBlockView CreateCommentBlockView()
        {
            GameObject commentBlockViewGameObject = Instantiate(CommentBlockViewPrefab);
            commentBlockViewGameObject.name = "CommentBV";

            CommentBlockView commentBlockView = commentBlockViewGameObject.GetComponent<CommentBlockView>();
            commentBlockView.Initialize();
            commentBlockView.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load("BubbleComment");
            commentBlockView.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load("BubbleCommentLiftup");
            commentBlockView.CurrentBackgroundSprite = commentBlockView.BackgroundImageSprite;
            
            // Comes after the sprite assignment because SetBackgroundSize does nothing without
            // BackgroundImageSprite.
            commentBlockView.SetBackgroundSize();

            return commentBlockView;
        }

    }
}
