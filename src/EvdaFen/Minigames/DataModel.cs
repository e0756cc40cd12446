/*
 * Base for a web-service model named at construction. Subclasses supply the row type and build
 * requests for named actions through GetModelRequest. Handlers are declared for matrix results and
 * for raw JSON results.
 */
using System;
using System.Collections.Generic;
using EvdaFen.Net.Datamodel;

namespace EvdaFen.Minigames
{
	/// <summary>
	/// A web-service model: its name, fields and actions; each action is asked for through a DataModelRequest.
	/// </summary>
	public abstract class DataModel
	{
		public delegate void DataMatrixHandler(DataMatrix dataMatrix);

		public delegate void JsonResponseHandler(string json);

		public class Conditions : Dictionary<string, object>
		{
		}

		private readonly string _ModelName;

		protected DataModel(string modelName, string fields, string actions)
		{
			_ModelName = modelName;
		}

		public abstract Type GetRowType();

		/// <summary>
		/// Both overloads build the same request, pairing this model's name with the action.
		/// </summary>
		protected DataModelRequest GetModelRequest(string action, DataMatrixHandler handler, Conditions conditions)
		{
			return new DataModelRequest(_ModelName, action);
		}

		protected DataModelRequest GetModelRequest(string action, JsonResponseHandler handler, Conditions conditions)
		{
			return new DataModelRequest(_ModelName, action);
		}
	}
}
