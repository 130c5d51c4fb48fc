/*
 * Keeps a payment flow's chosen tier, method and total on a lazily created shared instance, and
 * reads payment methods from the local store.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class PaymentViewModel
	{

		public Dictionary<string, List< SPaymentMethod>> paymentMethodsGroups;

		public SEventTier eventTier;

		public SPaymentMethod paymentMethod;

		public Decimal totalPrice;

		/// <summary>
		/// Backing field for sharedInstance; it is created on first access and cleared by
		/// ResetInstance.
		/// </summary>
		static PaymentViewModel instance = null;

		public static PaymentViewModel sharedInstance(){

			if (instance == null) {
				instance = new PaymentViewModel ();
			}

			return instance;
		}

		/// <summary>
		/// Clears only the static reference. The next sharedInstance call builds a fresh object,
		/// while code still holding the old one keeps its values.
		/// </summary>
		public void ResetInstance(){
			instance = null;
		}

		public PaymentViewModel()
		{
		}

		public SPaymentMethod getPaymentMethodAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SPaymentMethod> (id);
		}

		public  List<SPaymentMethod> getAllPaymentMethods(){

			// Returns rows with event_id 0 alongside the current event's methods.
			return IXSQLDataAccess.sharedInstance ().getObjects<SPaymentMethod> ("select * from SPaymentMethod WHERE event_id = ? or event_id = 0", new string[] {IXWSDataAccess.eventID});
		}



	}
}
