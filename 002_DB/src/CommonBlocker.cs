/*
 * Shows a shared modal blocker in one of four layouts (error, confirmation, icon confirmation or
 * choice), filled from a Parameter. OnShow turns on only the container that matches
 * Parameter.type. It then copies each text, sprite or callback whose bit is set in displayType,
 * and the same bit value means a different part in each layout. The click handlers hide the
 * blocker by name through UIManager and then run the callback that OnShow stored. Setting
 * Parameter.type overwrites displayType with that layout's default, so a custom displayType must
 * be assigned after type.
 */
using System;
using UnityEngine;
using UI;

    public class CommonBlocker : UI.SystemBlocker
    {
		public const string PATH = "CommonBlocker";

		#region parameter

		/// <summary>
		/// Bit flags tested against Parameter.displayType. Bit 1 is the title in every layout, and
		/// the other values are reused per layout: 2 means the error icon, the confirmation
		/// description, the icon-confirmation icon or the choice icon, depending on type.
		/// </summary>
		public struct PanelChangeType
		{
			public const int title = 1;
			
			public const int errorWarningIcon = 2;
			public const int errorWarningTitle = 4;
			public const int errorWarningDescription = 8;

			public const int confirmationDescription = 2;
			public const int confirmationButton = 4;
			public const int confirmationButtonText = 8;

			public const int iconConfirmationIcon = 2;
			public const int iconConfirmationDescription = 4;
			public const int iconConfirmationButton = 8;
			public const int iconConfirmationButtonText = 16;

			public const int ChoiceIcon = 2;
			public const int ChoiceDescription = 4;
			public const int ChoiceWarning = 8;
			public const int ChoiceLeftButton = 16;
			public const int ChoiceLeftButtonText = 32;
			public const int ChoiceRightButton = 64;
			public const int ChoiceRightButtonText = 128;

			/// <summary>
			/// Header text that each layout writes first; Parameter.title replaces it when the
			/// title bit is set.
			/// </summary>
			public const string defaultTitle_Error = "Error";
			public const string defaultTitle_Confirmation = "Confirmation";
			public const string defaultTitle_IconConfirmation = "Confirmation";
			public const string defaultTitle_Choice = "Confirmation";
		}
		
		public enum CommonBlockerType
		{
			error, confirmation, iconConfirmation, choice
		}

        public class Parameter : UI.SystemBlocker.SystemBlockerParameter
        {
			/// <summary>
			/// Starting displayType when type is never assigned, in which case _type keeps its
			/// default, error. 128 matches only ChoiceRightButtonText, so the error layout shows
			/// its default header and sets none of its fields.
			/// </summary>
			public const int DEFUALT_DISPLAY_TYPE_ALL_DISPLAY = 128;
			/// <summary>
			/// Defaults written by the type setter. For error, 6 = 2|4 gives the icon and title
			/// labels. For confirmation, 6 gives the description and the button callback but not
			/// the button text. For icon confirmation, 14 = 2|4|8 gives the icon, description and
			/// button. For choice, 86 = 2|4|16|64 gives the icon, the description and both
			/// callbacks, without the warning or the button texts.
			/// </summary>
			public const int DEFUALT_ERROR_WARNING_TYPE = 6;
			public const int DEFUALT_CONFIRMATION = 6;
			public const int DEFUALT_CONFIRMATION_ICON = 14;
			public const int DEFUALT_CHOICE = 86;

			/// <summary>
			/// Named displayType sets.
			/// </summary>
			public struct DISPLAY_TYPE
			{
				/// <summary>
				/// A confirmation with its own title, description, button event and button text: 15.
				/// </summary>
				public const int TITLE_SYSTEM_ERROR_AND_CONFIRM = PanelChangeType.title | PanelChangeType.confirmationDescription | PanelChangeType.confirmationButton | PanelChangeType.confirmationButtonText;
			}

			/// <summary>
			/// Backing field for type; assigning through the property also resets displayType.
			/// </summary>
			private CommonBlockerType _type;

			public string title;
			public string iconName;
			public string errorTitleText;
			public string descriptionText;
			public string warningText;
			public Action buttonEvent;
			public Action leftButtonEvent;
			public Action rightButtonEvent;
			public string buttonEventText;
			public string leftButtonEventText;
			public string rightButtonEventText;
			public bool hideCloseButton;
			public Action closeButtonCallbackEvent;
			public int displayType = DEFUALT_DISPLAY_TYPE_ALL_DISPLAY;

			public CommonBlockerType type
			{
				get
				{
					return _type;
				}
				set
				{
					_type = value;
					
					// An enum value outside these four cases leaves displayType unchanged.
					switch (value)
					{
					case CommonBlocker.CommonBlockerType.error:
						this.displayType = DEFUALT_ERROR_WARNING_TYPE;
						break;
					case CommonBlocker.CommonBlockerType.confirmation:
						this.displayType = DEFUALT_CONFIRMATION;
						break;
					case CommonBlocker.CommonBlockerType.iconConfirmation:
						this.displayType = DEFUALT_CONFIRMATION_ICON;
						break;
					case CommonBlocker.CommonBlockerType.choice:
						this.displayType = DEFUALT_CHOICE;
						break;
					}
				}
			}
        }
		#endregion

        /// <summary>
        /// Callbacks stored by OnShow. A field is overwritten only when its bit is set, so
        /// otherwise it keeps whatever an earlier show on this component stored.
        /// </summary>
        private Action onButtonClick;
		private Action onLeftButtonClick;
		private Action onRightButtonClick;
		private Action onCloseButtonClick;
		
		/// <summary>
		/// Each click handler hides the blocker named "CommonBlocker" first and only then invokes
		/// its stored callback, skipping it when null.
		/// </summary>
		public void OnCloseClick()
		{
			UIManager.inst.HideSystemBlocker("CommonBlocker");
			
			if (onCloseButtonClick != null)
			{
				onCloseButtonClick();
			}
		}
		
		public void OnButtonClick()
		{
			UIManager.inst.HideSystemBlocker("CommonBlocker");
			
			if (onButtonClick != null)
			{
				onButtonClick();
			}
		}

		public void OnLeftButtonClick()
		{
			UIManager.inst.HideSystemBlocker("CommonBlocker");
			
			if (onLeftButtonClick != null)
			{
				onLeftButtonClick();
			}
		}
		
		public void OnRightButtonClick()
		{
			UIManager.inst.HideSystemBlocker("CommonBlocker");
			
			if (onRightButtonClick != null)
			{
				onRightButtonClick();
			}
		}
		
        public override void OnShow(UIControler.UIParameter orgParam)
        {
			base.OnShow(orgParam);
			
			// A null or non-Parameter argument changes nothing on the panel after the base call.
			Parameter p = orgParam as Parameter;
			if (p == null)
            {
                return;
            }
			
			// Hides the close button when hideCloseButton is true.
			panel.BT_Close.gameObject.SetActive(!p.hideCloseButton);
			// The close callback is replaced on every show, even with null, unlike the button
			// callbacks.
			onCloseButtonClick = p.closeButtonCallbackEvent;
			
			// Exactly one container ends up active: the one that matches type.
			panel.ErrorWarningContainer.gameObject.SetActive(p.type == CommonBlockerType.error);
			panel.ConfirmationContainer.gameObject.SetActive(p.type == CommonBlockerType.confirmation);
			panel.iconConfirmationContainer.gameObject.SetActive(p.type == CommonBlockerType.iconConfirmation);
			panel.ChoiceContainer.gameObject.SetActive(p.type == CommonBlockerType.choice);

			if (p.type == CommonBlockerType.error)
			{
				panel.title.text = PanelChangeType.defaultTitle_Error;

				// Example: Alert.Show(description) passes displayType 8, so only the description
				// is written, and the icon and title labels keep their earlier content.
				if ((p.displayType & PanelChangeType.errorWarningIcon) > 0)
				{
					panel.ErrorWarning_Icon.spriteName = p.iconName;
				}
				if ((p.displayType & PanelChangeType.errorWarningTitle) > 0)
				{
					panel.ErrorWarning_Title.text = p.errorTitleText;
				}
				if ((p.displayType & PanelChangeType.errorWarningDescription) > 0)
				{
					panel.ErrorWarning_Description.text = p.descriptionText;
				}
			}
			
			if (p.type == CommonBlockerType.confirmation)
			{
				panel.title.text = PanelChangeType.defaultTitle_Confirmation;

				if ((p.displayType & PanelChangeType.confirmationDescription) > 0)
				{
					panel.Confirmation_Description.text = p.descriptionText;
				}
				if ((p.displayType & PanelChangeType.confirmationButton) > 0)
				{
					onButtonClick = p.buttonEvent;
				}
				if ((p.displayType & PanelChangeType.confirmationButtonText) > 0)
				{
					panel.Confirmation_ButtonText.text = p.buttonEventText;
				}
			}
			if (p.type == CommonBlockerType.iconConfirmation)
			{
				panel.title.text = PanelChangeType.defaultTitle_IconConfirmation;

				if ((p.displayType & PanelChangeType.iconConfirmationIcon) > 0)
				{
					panel.iconConfirmation_Icon.spriteName = p.iconName;
				}
				if ((p.displayType & PanelChangeType.iconConfirmationDescription) > 0)
				{
					panel.iconConfirmation_Description.text = p.descriptionText;
				}
				if ((p.displayType & PanelChangeType.iconConfirmationButton) > 0)
				{
					onButtonClick = p.buttonEvent;
				}
				if ((p.displayType & PanelChangeType.iconConfirmationButtonText) > 0)
				{
					panel.iconConfirmation_ButtonText.text = p.buttonEventText;
				}
			}
			if (p.type == CommonBlockerType.choice)
			{
				panel.title.text = PanelChangeType.defaultTitle_Choice;

				if ((p.displayType & PanelChangeType.ChoiceIcon) > 0)
				{
					panel.Choice_Icon.spriteName = p.iconName;
				}
				if ((p.displayType & PanelChangeType.ChoiceDescription) > 0)
				{
					panel.Choice_Description.text = p.descriptionText;
				}
				if ((p.displayType & PanelChangeType.ChoiceWarning) > 0)
				{
					panel.Choice_Warning.text = p.warningText;
					panel.Choice_Warning.gameObject.SetActive(true);
				}
				else
				{
					// The warning label is hidden here and shown again when the warning bit is set.
					panel.Choice_Warning.gameObject.SetActive(false);
				}
				if ((p.displayType & PanelChangeType.ChoiceLeftButton) > 0)
				{
					onLeftButtonClick = p.leftButtonEvent;
				}
				if ((p.displayType & PanelChangeType.ChoiceLeftButtonText) > 0)
				{
					panel.Choice_LeftButtonText.text = p.leftButtonEventText;
				}
				if ((p.displayType & PanelChangeType.ChoiceRightButton) > 0)
				{
					onRightButtonClick = p.rightButtonEvent;
				}
				if ((p.displayType & PanelChangeType.ChoiceRightButtonText) > 0)
				{
					panel.Choice_RightButtonText.text = p.rightButtonEventText;
				}
			}
			
			// This runs after the per-type branches, so a set title bit replaces the default
			// header written above with Parameter.title.
			if ((p.displayType & PanelChangeType.title) > 0)
			{
				panel.title.text = p.title;
			}
			
			
		}

        #region Map Elements
        /// <summary>
        /// Scene references come in through the serialized panel field, and OnShow expects every
        /// field used by the active layout to be assigned.
        /// </summary>
        [Serializable]
        protected class Panel
        {
            public UILabel title;
			
			public Transform ErrorWarningContainer;
			public UISprite ErrorWarning_Icon;
			public UILabel ErrorWarning_Title;
			public UILabel ErrorWarning_Description;

			public Transform ConfirmationContainer;
			public UILabel Confirmation_Description;
			public UIButton Confirmation_Button;
			public UILabel Confirmation_ButtonText;


			public Transform iconConfirmationContainer;
			public UISprite iconConfirmation_Icon;
			public UILabel iconConfirmation_Description;
			public UIButton iconConfirmation_Button;
			public UILabel iconConfirmation_ButtonText;

			public Transform ChoiceContainer;
			public UISprite Choice_Icon;
			public UILabel Choice_Description;
			public UILabel Choice_Warning;
			public UIButton Choice_LeftButton;
			public UILabel Choice_LeftButtonText;
			public UIButton Choice_RightButton;
			public UILabel Choice_RightButtonText;

			public UIButton BT_Close;
        }

        [SerializeField]
        private Panel panel;
        
        #endregion
    }
