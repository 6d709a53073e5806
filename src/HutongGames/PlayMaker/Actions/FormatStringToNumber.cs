/*
 * A PlayMaker action that parses valueString as a long, passes it as the single argument to
 * string.Format with the format text, and writes the result into storeResult, once on entering the
 * state or on every update when everyFrame is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory( ActionCategory.StringP )]
	[Tooltip( "Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable." )]
	public class FormatStringToNumber : FsmStateAction
	{
		[RequiredField]
		[Tooltip( "E.g. Hello {0} and {1}\nWith 2 variables that replace {0} and {1}\nSee C# string.Format docs." )]
		public FsmString format;

		public FsmString valueString;

		[UIHint( UIHint.Variable )]
		[RequiredField]
		[Tooltip( "Store the formatted result in a string variable." )]
		public FsmString storeResult;

		[Tooltip( "Repeat every frame. This is useful if the variables are changing." )]
		public bool everyFrame;

		public override void Reset()
		{
			format = null;
			valueString = null;
			storeResult = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoFormatString();

			if( !everyFrame )
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoFormatString();
		}

		void DoFormatString()
		{
			try
			{
				long valueLong = long.Parse( valueString.Value );
				storeResult.Value = string.Format( format.Value, valueLong );
			}
			catch( System.FormatException e )
			{
				// A FormatException from either the parse or the format pattern is logged and ends
				// the action, so an everyFrame action stops repeating after its first failure.
				LogError( e.Message );
				Finish();
			}
		}
	}
}
