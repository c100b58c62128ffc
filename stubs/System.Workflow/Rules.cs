// Stands in for the rule types of System.Workflow.Activities.Rules (.NET Framework), which Mono ships empty:
// a rule set runs its active rules by priority against an object, each rule's CodeDom condition choosing its
// then- or else-actions. Only sequential execution (RuleChainingBehavior.None) is done.
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;

namespace System.Workflow.Activities.Rules
{
    public enum RuleChainingBehavior
    {
        None,
        UpdateOnly,
        Full
    }

    public enum RuleReevaluationBehavior
    {
        Never,
        Always
    }

    [Serializable]
    public class RuleSet
    {
        private readonly List<Rule> m_rules = new List<Rule>();

        public RuleSet()
        {
        }

        public RuleSet(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public RuleChainingBehavior ChainingBehavior { get; set; }

        public ICollection<Rule> Rules
        {
            get { return m_rules; }
        }

        public RuleSet Clone()
        {
            RuleSet clone = new RuleSet(Name);
            clone.Description = Description;
            clone.ChainingBehavior = ChainingBehavior;
            foreach (Rule rule in m_rules)
            {
                clone.m_rules.Add(rule.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Runs the active rules, highest priority first (equal priorities by name), until one halts.
        /// </summary>
        public void Execute(RuleExecution ruleExecution)
        {
            if (ruleExecution == null)
            {
                throw new ArgumentNullException("ruleExecution");
            }
            ruleExecution.Halted = false;
            foreach (Rule rule in m_rules.Where(r => r.Active).OrderByDescending(r => r.Priority).ThenBy(r => r.Name, StringComparer.Ordinal))
            {
                bool result = rule.Condition == null || rule.Condition.Evaluate(ruleExecution);
                foreach (RuleAction action in result ? rule.ThenActions : rule.ElseActions)
                {
                    action.Execute(ruleExecution);
                    if (ruleExecution.Halted)
                    {
                        return;
                    }
                }
            }
        }
    }

    [Serializable]
    public class Rule
    {
        private List<RuleAction> m_thenActions = new List<RuleAction>();
        private List<RuleAction> m_elseActions = new List<RuleAction>();

        public Rule()
        {
            Active = true;
        }

        public Rule(string name) : this()
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Priority { get; set; }

        public bool Active { get; set; }

        public RuleReevaluationBehavior ReevaluationBehavior { get; set; }

        public RuleCondition Condition { get; set; }

        public IList<RuleAction> ThenActions
        {
            get { return m_thenActions; }
        }

        public IList<RuleAction> ElseActions
        {
            get { return m_elseActions; }
        }

        public Rule Clone()
        {
            // Only the two action lists are new, so the copy shares its condition and every action
            // object with the original; the real Rule.Clone clones the condition and each action
            // as well.
            Rule clone = (Rule)MemberwiseClone();
            clone.m_thenActions = new List<RuleAction>(m_thenActions);
            clone.m_elseActions = new List<RuleAction>(m_elseActions);
            return clone;
        }
    }

    [Serializable]
    public abstract class RuleCondition
    {
        public virtual string Name { get; set; }

        public abstract bool Evaluate(RuleExecution execution);
    }

    [Serializable]
    public class RuleExpressionCondition : RuleCondition
    {
        public RuleExpressionCondition()
        {
        }

        public RuleExpressionCondition(CodeExpression expression)
        {
            Expression = expression;
        }

        public CodeExpression Expression { get; set; }

        public override bool Evaluate(RuleExecution execution)
        {
            return Convert.ToBoolean(RuleExpressionEvaluator.Evaluate(Expression, execution.ThisObject));
        }
    }

    [Serializable]
    public abstract class RuleAction
    {
        public abstract void Execute(RuleExecution context);
    }

    [Serializable]
    public class RuleStatementAction : RuleAction
    {
        public RuleStatementAction()
        {
        }

        public RuleStatementAction(CodeStatement codeDomStatement)
        {
            CodeDomStatement = codeDomStatement;
        }

        public CodeStatement CodeDomStatement { get; set; }

        public override void Execute(RuleExecution context)
        {
            RuleExpressionEvaluator.Execute(CodeDomStatement, context.ThisObject);
        }
    }

    [Serializable]
    public class RuleHaltAction : RuleAction
    {
        public override void Execute(RuleExecution context)
        {
            context.Halted = true;
        }
    }

    /// <summary>
    /// Only tells a chaining engine what changed; with sequential execution it does nothing.
    /// </summary>
    [Serializable]
    public class RuleUpdateAction : RuleAction
    {
        public string Path { get; set; }

        public override void Execute(RuleExecution context)
        {
        }
    }

    /// <summary>
    /// The type the rules are written against.
    /// </summary>
    public class RuleValidation
    {
        /// <summary>
        /// The typeProvider argument is ignored in this stub, whereas the real class uses its type
        /// provider to resolve the types that rule expressions name.
        /// </summary>
        public RuleValidation(Type thisType, object typeProvider)
        {
            if (thisType == null)
            {
                throw new ArgumentNullException("thisType");
            }
            ThisType = thisType;
        }

        public Type ThisType { get; private set; }
    }

    /// <summary>
    /// The object the rules run against.
    /// </summary>
    public class RuleExecution
    {
        public RuleExecution(RuleValidation validation, object thisObject)
        {
            if (validation == null)
            {
                throw new ArgumentNullException("validation");
            }
            if (thisObject != null && !validation.ThisType.IsInstanceOfType(thisObject))
            {
                throw new InvalidOperationException("The object is not of the validated type " + validation.ThisType.FullName);
            }
            Validation = validation;
            ThisObject = thisObject;
        }

        public RuleValidation Validation { get; private set; }

        public object ThisObject { get; private set; }

        public bool Halted { get; set; }
    }
}
