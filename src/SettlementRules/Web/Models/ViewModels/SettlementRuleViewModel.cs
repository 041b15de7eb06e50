/*
 * Defines input and display models for settlement rules and their participants.
 * CreateSettlementRuleViewModel and CreateRuleParticipantViewModel carry posted input, with most
 * fields marked as required for binding. RulePartiesViewModel pairs a rule's name, code and
 * description with a list of RuleParticipantViewModel rows for display.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using SettlementRules.Core.Enums;
using SettlementRules.Core.HelperModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Web.Models.ViewModels
{
    public class CreateSettlementRuleViewModel
    {
        /// <summary>
        /// BindRequired makes ASP.NET Core model binding record a ModelState error when a field is
        /// absent from the request. For the int, long, decimal and enum fields here, this catches
        /// an omitted value that would otherwise bind silently to its default, such as Time
        /// becoming 0.
        /// </summary>
        [BindRequired]
        public string Name { get; set; }
        [BindRequired]
        public string Code { get; set; }
        [BindRequired]
        public string Description { get; set; }
        [BindRequired]
        public int Time { get; set; }
        [BindRequired]
        public SettlementMode Mode { get; set; }
        [BindRequired]
        public long AccountId { get; set; }
        [BindRequired]
        public int SettlementEngineClientId { get; set; }
        [BindRequired]
        public int Bank3DClientId { get; set; }
        [BindRequired]
        public SettlementShareType ShareType { get; set; }
        [BindRequired]
        public decimal Deduction { get; set; }
    }

    public class RulePartiesViewModel
    {
        public long RuleId { get; set; }
        public string RuleName { get; set; }
        public string RuleCode { get; set; }
        public string RuleDescription { get; set; }
        public DateTime DateCreated { get; set; }        
        /// <summary>
        /// Starts as an empty list, so a view can enumerate participants without a null check
        /// unless a caller assigns null.
        /// </summary>
        public IEnumerable<RuleParticipantViewModel> RuleParticipants { get; set; } = new List<RuleParticipantViewModel>();
    }

    public class RuleParticipantViewModel
    {
        public long Id { get; set; }
        public decimal Percentage { get; set; }
        public decimal FlatShare { get; set; }
        public bool IsPresettled { get; set; }
        public long ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public bool IsActive { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class CreateRuleParticipantViewModel
    {
        /// <summary>
        /// Both Percentage and FlatShare must be present in the request, so a caller using only one
        /// share type still has to send the other, for example as 0.
        /// </summary>
        [BindRequired]
        public decimal Percentage { get; set; }
        [BindRequired]
        public decimal FlatShare { get; set; }
        [BindRequired]
        public long RuleId { get; set; }
        [BindRequired]
        public long ParticipantId { get; set; }
        /// <summary>
        /// Has no BindRequired, so an omitted value binds to false without a ModelState error.
        /// </summary>
        public bool IsPresettled { get; set; }
    }
}
