/*
 * Holds an editor-side trigger made of one event, a list of conditions and a list of actions, each
 * stored as a generic TriggerPart of five strings, and maps it to and from GalaxyScenarioTrigger.
 * Conversion in either direction runs the event, then the conditions, then the actions. Each step
 * switches on the part's type name to decide which TriggerPart fields go to which typed scenario
 * slots: the primary, second or third string, an int or a float. A type name outside the known set
 * keeps only its name. The to and from tables mirror each other, so a field moved in one must be
 * moved in the other or it is lost when a scenario is saved and reloaded.
 */
using System;
using System.Collections.Generic;
using Ironclad.Galaxy;

namespace GalaxyForge
{
	///
	///  Used to store part of a trigger plan or action.(to standardize it we use the word event)
	///  Since an event contains in it generic versions of all variables for all events and conditions and actions
	/// only the important one get written to file.  In this way the programmers don't need to detail out every option 
	/// as a new codeStep.  
	public class TriggerPart
	{
		/// <summary>
		/// Holds the type name of the event, condition or action; the conversion methods compare it
		/// against fixed uppercase names such as DEFEAT_PLAYER_A.
		/// </summary>
		public String actionConditionEvent;
		public String targetA;
		public String targetB;
		public String paramX;					/// params dont have to always be ints... names of units for instance are string params
		public String paramY;

		public TriggerPart()
		{
			// The placeholder matches none of the known names, so an unedited part converts with
			// its type name alone.
			actionConditionEvent = "NOT YET DEFINED";
			targetA = "";
			targetB = "";
			paramX = "";
			paramY = "";
		}

		public override String ToString()
		{
			// Joins all five fields with single spaces whether they are set or not.
			// DEFEAT_PLAYER_A with targetA P1 and the rest empty gives DEFEAT_PLAYER_A P1 followed
			// by three spaces.
			return actionConditionEvent + " " + targetA + " " + targetB + " " + paramX + " " + paramY;
		}
	}



	public class GalaxyTrigger
	{
        #region ToScenario Trigger methods
        /// <summary>
        /// Builds a new scenario trigger and fills it event first, then conditions, then actions;
        /// each helper only adds to scTrigger.
        /// </summary>
        public static GalaxyScenarioTrigger ToScenario(GalaxyTrigger trigger)
        {
            GalaxyScenarioTrigger scTrigger = new GalaxyScenarioTrigger();
            EventToScenario(trigger, scTrigger);
            ConditionsToScenario(trigger, scTrigger);
            ActionsToScenario(trigger, scTrigger);
            return scTrigger;
        }

        private static void EventToScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
            // Player and entity events put targetA in the primary string. Research and buff events
            // put the name from paramX in the primary string, targetA in the second and paramY in
            // paramInt_2.
            GalaxyScenarioEvent gatheredEvent = new GalaxyScenarioEvent();
            gatheredEvent.typeWrite = trigger.events.actionConditionEvent;
            if (trigger.events.actionConditionEvent == "ON_PLAYER_DEFEATED")
            {
                gatheredEvent.paramStdFxdString = trigger.events.targetA;
            }
            else if (trigger.events.actionConditionEvent == "ON_RESEARCH_X_FINISHED_BY_A")
            {
                gatheredEvent.paramStdFxdString = trigger.events.paramX;
                // Convert.ToInt32 throws FormatException when paramY is not integer text, which
                // abandons the conversion of the whole trigger.
                gatheredEvent.paramInt_2 = Convert.ToInt32(trigger.events.paramY);
                gatheredEvent.paramStdFxdString_2nd = trigger.events.targetA;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_DEATH")
            {
                gatheredEvent.paramStdFxdString = trigger.events.targetA;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_GAINING_BUFF_X")
            {
                gatheredEvent.paramStdFxdString_2nd = trigger.events.targetA;
                gatheredEvent.paramStdFxdString = trigger.events.paramX;
                gatheredEvent.paramInt_2 = Convert.ToInt32(trigger.events.paramY);
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_LOSING_BUFF_X")
            {
                gatheredEvent.paramStdFxdString_2nd = trigger.events.targetA;
                gatheredEvent.paramStdFxdString = trigger.events.paramX;
                gatheredEvent.paramInt_2 = Convert.ToInt32(trigger.events.paramY);
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITYTYPE_DEATH")
            {
                gatheredEvent.paramStdFxdString = trigger.events.targetA;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITYTYPE_CREATED")
            {
                gatheredEvent.paramStdFxdString = trigger.events.targetA;
            }

            // Exactly one event is added per trigger, whatever its type.
            scTrigger.AddEvent(gatheredEvent);
        }

        private static void ConditionsToScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
        }

        private static void ActionsToScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
            foreach (TriggerPart action in trigger.actions)
            {
                // One scenario action is built per TriggerPart and added in list order, so the
                // action order is kept.
                GalaxyScenarioAction writeAction = new GalaxyScenarioAction();
                writeAction.typeWrite = action.actionConditionEvent;
                if (writeAction.typeWrite == "MESSAGE_ALL_PLAYERS_X")
                {
                    writeAction.paramStdFxdString = action.paramX;
                }
                else if (writeAction.typeWrite == "DEFEAT_PLAYER_A")
                {
                    writeAction.paramStdFxdString = action.targetA;
                }
                else if (writeAction.typeWrite == "ADD_BOUNTY_X_TO_PLAYER_A")
                {
                    // float.Parse uses the current culture and throws on text that is not a
                    // number. paramX 250 with targetA P1 gives paramFloat 250 and primary string
                    // P1.
                    writeAction.paramFloat = float.Parse(action.paramX);
                    writeAction.paramStdFxdString = action.targetA;
                }
                else if (writeAction.typeWrite == "SEND_MESSAGE_X_TO_PLAYER_A")
                {
                    // The message text goes in the primary string, targetA in the second and
                    // targetB in the third.
                    writeAction.paramStdFxdString = action.paramX;
                    writeAction.paramStdFxdString_2nd = action.targetA;
                    writeAction.paramStdFxdString_3rd = action.targetB;
                }
                else if (writeAction.typeWrite == "APPLY_BUFF_X_TO_TARGET_UNIT_A")
                {
                    writeAction.paramStdFxdString = action.paramX;
                    writeAction.paramFloat = float.Parse(action.paramY);
                    writeAction.paramStdFxdString_2nd = action.targetA;
                }
                else if (writeAction.typeWrite == "ADD_X_XP_TO_TARGET_UNIT_A")
                {
                    writeAction.paramFloat = float.Parse(action.paramX);
                    writeAction.paramStdFxdString = action.targetA;
                }
                else if (writeAction.typeWrite == "APPLY_BUFF_X_TO_UNITTYPE_A")
                {
                    writeAction.paramStdFxdString = action.paramX;
                    writeAction.paramFloat = float.Parse(action.paramY);
                    writeAction.paramStdFxdString_2nd = action.targetA;
                }
                else if (writeAction.typeWrite == "SPAWN_UNITTYPE_A_NEAR_B")
                {
                    // Unlike the other actions, this case stores targetB in the primary string and
                    // targetA in the second, with paramX in the third. The loading side reverses
                    // the same swap.
                    writeAction.paramStdFxdString_2nd = action.targetA;
                    writeAction.paramStdFxdString = action.targetB;
                    writeAction.paramStdFxdString_3rd = action.paramX;
                }

                scTrigger.AddAction(writeAction);
            }
        }
        #endregion

        #region FromScenario Trigger methods
        public static GalaxyTrigger FromScenario(GalaxyTemplate galaxyTemplate, GalaxyScenarioTrigger scenarioTrigger)
        {
            // The default constructor supplies a non-null events part and empty lists, which the
            // helpers below fill in place.
            GalaxyTrigger trigger = new GalaxyTrigger();
            EventFromScenario(trigger, scenarioTrigger);
            ConditionsFromScenario(trigger, scenarioTrigger);
            ActionsFromScenario(trigger, scenarioTrigger);
            return trigger;
        }

        private static void EventFromScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
            // The type name is copied before the switch, so an unknown type still survives the
            // round trip, with the other fields left at their defaults.
            trigger.events.actionConditionEvent = scTrigger.events.typeWrite;
            if (trigger.events.actionConditionEvent == "ON_PLAYER_DEFEATED")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString;
            }
            else if (trigger.events.actionConditionEvent == "ON_RESEARCH_X_FINISHED_BY_A")
            {
                trigger.events.paramX = scTrigger.events.paramStdFxdString;
                // Integers come back as plain decimal text, so a saved paramY of 05 reloads as 5.
                trigger.events.paramY = scTrigger.events.paramInt_2.ToString();
                trigger.events.targetA = scTrigger.events.paramStdFxdString_2nd;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_DEATH")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_GAINING_BUFF_X")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString_2nd;
                trigger.events.paramX = scTrigger.events.paramStdFxdString;
                trigger.events.paramY = scTrigger.events.paramInt_2.ToString();
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITY_A_LOSING_BUFF_X")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString_2nd;
                trigger.events.paramX = scTrigger.events.paramStdFxdString;
                trigger.events.paramY = scTrigger.events.paramInt_2.ToString();
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITYTYPE_DEATH")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString;
            }
            else if (trigger.events.actionConditionEvent == "ON_ENTITYTYPE_CREATED")
            {
                trigger.events.targetA = scTrigger.events.paramStdFxdString;
            }
        }

        private static void ConditionsFromScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
        }

        private static void ActionsFromScenario(GalaxyTrigger trigger, GalaxyScenarioTrigger scTrigger)
        {
            // Walks the scenario's action array in order and appends each rebuilt part, so the new
            // trigger ends up with the same actions in the same order.
            for (int i = 0; i < scTrigger.actions.Length; i++)
            {
                TriggerPart action = new TriggerPart();
                action.actionConditionEvent = scTrigger.actions[i].typeWrite;
                if (action.actionConditionEvent == "MESSAGE_ALL_PLAYERS_X")
                {
                    action.paramX = scTrigger.actions[i].paramStdFxdString;
                }
                else if (action.actionConditionEvent == "DEFEAT_PLAYER_A")
                {
                    action.targetA = scTrigger.actions[i].paramStdFxdString;
                }
                else if (action.actionConditionEvent == "ADD_BOUNTY_X_TO_PLAYER_A")
                {
                    // Floats come back through float.ToString in the current culture, so a bounty
                    // entered as 250.0 reloads as 250.
                    action.paramX = scTrigger.actions[i].paramFloat.ToString();
                    action.targetA = scTrigger.actions[i].paramStdFxdString;
                }
                else if (action.actionConditionEvent == "SEND_MESSAGE_X_TO_PLAYER_A")
                {
                    action.paramX = scTrigger.actions[i].paramStdFxdString;
                    action.targetA = scTrigger.actions[i].paramStdFxdString_2nd;
                    action.targetB = scTrigger.actions[i].paramStdFxdString_3rd;
                }
                else if (action.actionConditionEvent == "APPLY_BUFF_X_TO_TARGET_UNIT_A")
                {
                    action.paramX = scTrigger.actions[i].paramStdFxdString;
                    action.paramY = scTrigger.actions[i].paramFloat.ToString();
                    action.targetA = scTrigger.actions[i].paramStdFxdString_2nd;
                }
                else if (action.actionConditionEvent == "ADD_X_XP_TO_TARGET_UNIT_A")
                {
                    action.paramX = scTrigger.actions[i].paramFloat.ToString();
                    action.targetA = scTrigger.actions[i].paramStdFxdString;
                }
                else if (action.actionConditionEvent == "APPLY_BUFF_X_TO_UNITTYPE_A")
                {
                    action.paramX = scTrigger.actions[i].paramStdFxdString;
                    action.paramY = scTrigger.actions[i].paramFloat.ToString();
                    action.targetA = scTrigger.actions[i].paramStdFxdString_2nd;
                }
                else if (action.actionConditionEvent == "SPAWN_UNITTYPE_A_NEAR_B")
                {
                    // Undoes the swap made when saving: the second string goes back to targetA and
                    // the primary string to targetB.
                    action.targetA = scTrigger.actions[i].paramStdFxdString_2nd;
                    action.targetB = scTrigger.actions[i].paramStdFxdString;
                    action.paramX = scTrigger.actions[i].paramStdFxdString_3rd;
                }

                trigger.actions.Add(action);
            }
        }
        #endregion

        public String name;				/// name of this trigger.
		public TriggerPart events;		/// ONLY 1 EVENT PER TRIGGER!
		public List<TriggerPart> conditions;	/// any number of them
		public List<TriggerPart> actions;		/// any number of them


		/// <summary>
		/// All three containers are created here, so both conversion directions can write into
		/// events and actions without null checks.
		/// </summary>
		public GalaxyTrigger()
		{
			conditions = new List<TriggerPart>();
			actions = new List<TriggerPart>();
			events = new TriggerPart();
			name = "Trigger";
		}

		public override String ToString()
		{
				// Returns only the name, without the event or the actions.
				return name;
		}
	}
}
