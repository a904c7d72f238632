/*
 * Holds the editable settings of one remapping for display in a property grid: scope, an event
 * list, a diangle matching option and script text. Every setter stores its value and then raises
 * AttributeChanged with a name for the property, so a listener can react to each single edit.
 */
using System.ComponentModel;

namespace KeyboardOverdrive.Macros.PropertySheets
{
    public class RemappingPropertySheet
    {
        private string scope;
        private string events;
        private bool diangle;
        private string scriptText;
        /// <summary>
        /// Raised after a value is stored. The TextArgs text is "Scope", "Events", "MatchOnDiangle"
        /// or "ScriptText".
        /// </summary>
        public event TextHandler AttributeChanged;

        [Category("Scope"), Description("Scope")]
        public string Scope
        {
            get { return this.scope; }
            set 
            { 
                this.scope = value;
                if(this.AttributeChanged!=null)
                {
                    AttributeChanged(this, new TextArgs("Scope"));
                }
            }
        }

        [Category("Scope"), Description("Events")]
        public string Events
        {
            get { return this.events; }
            set 
            { 
                this.events = value;
                if(this.AttributeChanged!=null)
                {
                    AttributeChanged(this, new TextArgs("Events"));
                }
            }
        }

        /// <summary>
        /// The change name raised here is "MatchOnDiangle", not the property name, so listeners
        /// must compare against that text.
        /// </summary>
        [Category("Options"), Description("Match Diangle Events")]
        public bool MatchDiangleEvents
        {
            get { return this.diangle; }
            set
            {
                this.diangle = value;
                if (this.AttributeChanged != null)
                {
                    AttributeChanged(this, new TextArgs("MatchOnDiangle"));
                }
            }
        }
        /// <summary>
        /// Carries no Category or Description attributes, unlike the other three properties.
        /// </summary>
        public string ScriptText
        {
            get { return this.scriptText; }
            set 
            { 
                this.scriptText = value;
                if(this.AttributeChanged!=null)
                {
                    this.AttributeChanged(this,new TextArgs("ScriptText"));
                }
            }
        }

        /// <summary>
        /// Setting the defaults through the properties raises no event, since nothing can have
        /// subscribed before the constructor finishes.
        /// </summary>
        public RemappingPropertySheet()
        {
            this.Scope = "<All Programs>";
            this.Events = "";
            this.ScriptText = "";
            this.MatchDiangleEvents = false;
        }
    }
}
