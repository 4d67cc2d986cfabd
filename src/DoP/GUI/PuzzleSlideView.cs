/*
 * Shows tetromino choices as a horizontal slide with the selected piece centred. Views before the
 * selected piece are hidden and cannot be scrolled to. Update computes xOffset from the scroll
 * position, clamped to 0–1, and resets viewNumber before the base update. The opacity block uses
 * viewNumber as a running count of its own calls to tell which views come before the selection;
 * the scale and position blocks shape the rest.
 */
using System;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using Artificial.Spectrum;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoP.GUI
{
	public class PuzzleSlideView : AMSlideView
	{
		
		protected float xOffset;
		
		protected float defaultSlideTime  = 0.1f;
		
		protected int selectedTetromino;
		
		protected int viewNumber;
		
		protected bool willChangePiece;
		
		public PuzzleSlideView (Game theGame) : base (theGame, ScrollDirection.Horizontal)
		{
			defaultSlideTime  = 0.15f;
			
			selectedTetromino = 0;
			
			willChangePiece = false;
			
			xOffset = 0;
			
			HorizontalViewAlignment = HorizontalAlign.Center;
			VerticalViewAlignment = VerticalAlign.Middle;

			// The first selectedTetromino calls after Update resets viewNumber return 0, hiding
			// those pieces. Later calls fade with the distance x, and the slope steepens as
			// xOffset falls. For example, with xOffset 0 the slope is -0.4, so x = 1 gives 0.6.
			// Any x below -0.9 is fully hidden.
			this.OpacityAnimationBlock = delegate(float x) 
			{ 
				if(viewNumber < selectedTetromino)
				{
		   	     	viewNumber++;
					return 0f;
				}
					
					
				if(x < -0.9f)
					return 0f;

				var m =  -(0.3f+0.1f*(1-xOffset));
					
				var y = m*(x+xOffset) + 1f;
					
				y = y > 1 ? 1 : y;
				y = y < 0 ? 0 : y;
					
				viewNumber++;
				return y;
			};
			
			
			
			ScaleAnimationBlock = delegate(float x) 
			{
				var m = -0.15f;
				// With xOffset 0, a view one step away (x = 1) is drawn at 0.85 scale; results are
				// clamped to 0–1.
				var y = m*(x+xOffset) + 1f;
					
				y = y > 1 ? 1 : y;
				y = y < 0 ? 0 : y;

				return y;
			};
			
			XAnimationBlock = delegate(float x)
			{
					
				// Compresses distance while keeping the sign, so x = 2 maps to about 1.78 and
				// farther views bunch together.
				return x > 0 ? (float)Math.Pow(x, 1f/1.2f) : -(float)Math.Pow(Math.Abs(x), 1f/1.2f);
			};
			
			
		}
		
		public float XOffset
		{
			get{return xOffset;}
			set{xOffset = value;}
		}
		
		public int ViewNumber
		{
			get{return viewNumber;}
			set{viewNumber = value;}
		}
		
		public int SelectedTetromino
		{
			get{return selectedTetromino;}
			set{selectedTetromino = value;}
		}
		
		public void ResetToCurrentTetromino()
		{
			AnimateToViewInTime(selectedTetromino, defaultSlideTime);
		}
		
		public void SetCurrentPiece(int piece)
		{
			selectedTetromino = piece;
			
			
			// Calls the base directly, because the target already equals selectedTetromino and the
			// override's redirect would not change it.
			base.AnimateToViewInTime(piece, defaultSlideTime);
			
			
		}
		
		public void SetCurrentPieceImmediate(int piece)
		{
			
			selectedTetromino = piece;
			
			
			AnimateToViewInTime(piece, 0f);
			
			
			// Runs one Update with a constructed GameTime so the zero-time jump and the layout
			// blocks take effect before the next frame.
			Update(new GameTime(new TimeSpan(500000L), new TimeSpan(1000000L)));

		}
		
		protected override void AnimateToViewInTime(int vn, float time)
		{
			// Targets before the selected piece are redirected to it; a time of 0 jumps at once,
			// and any other time slides over defaultSlideTime.
			if(vn < selectedTetromino)
			{
				base.AnimateToViewInTime(selectedTetromino, time == 0 ? 0 : defaultSlideTime);
				return;
			}
			
			
			base.AnimateToViewInTime(vn, time == 0 ? 0 : defaultSlideTime);
		}
		
		public override void Update(GameTime gameTime)
		{
			viewNumber = 0;
			
			// Offset is 0 when the selected piece is settled in place and grows toward 1 as the
			// slide moves one view past it.
			var tempOffset = CurrentView-selectedTetromino-this.Progress;
			
			
			if(tempOffset > 1)
				tempOffset = 1;
			else if(tempOffset < 0)
				tempOffset = 0;
				
			xOffset = tempOffset;

			base.Update(gameTime);
		}
		
	}
}
