using System;
using System.Xml;
using UnityEngine;
using System.IO;

namespace XmlTool
{
	public class XmlParser {
		/// <summary>
		/// The root node.
		/// </summary>
		private XmlNode mRootNode;
		
#region Constructor / Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParser"/> class.
		/// </summary>
		/// <param name="iFilePath">I file path.</param>
		public XmlParser(string iFilePath)
		{
			string lXMLData;
			// The using block closes the reader even if reading throws.
			using (StreamReader lReader = new StreamReader( iFilePath ))
			{
				lXMLData = lReader.ReadToEnd();
			}
			string lUnparsedData;
			// Any text after the root node is dropped.
			mRootNode = new XmlNode(lXMLData, out lUnparsedData);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlParser"/> class.
		/// </summary>
		public XmlParser()
		{
			mRootNode = null;
		}
#endregion

#region Public Methods
		public XmlNode Parse(string iXmlData)
		{
			string lUnparsedData;
			mRootNode = new XmlNode(iXmlData, out lUnparsedData);
			return mRootNode;
		}
		
		/// <summary>
		/// Gets the root.
		/// </summary>
		/// <returns>The root.</returns>
		public XmlNode GetRoot()
		{
			return mRootNode;
		}
		
		/// <summary>
		/// Gets the node.
		/// </summary>
		/// <returns>The node.</returns>
		/// <param name="iPath">I path.</param>
		public XmlNode GetNode(string iPath)
		{
			string lRemainingPath;
			string lCurrNode;
			// Splits at the first slash: "root/a/b" gives "root" here and "a/b" for the child
			// lookup.
			int lIndex = iPath.IndexOf( '/');
			if ( lIndex == -1)
			{
				lRemainingPath = string.Empty;
				lCurrNode = iPath;
			}
			else
			{
				lRemainingPath = iPath.Substring(lIndex +1);
				lCurrNode = iPath.Substring(0, lIndex);
			}
			
			// Needs a parsed root; after the parameterless constructor mRootNode stays null until
			// Parse runs.
			if (mRootNode.GetName() == lCurrNode)
			{
				if (lRemainingPath != string.Empty)
				{
					return mRootNode.GetNode(lRemainingPath);
				}
				return mRootNode;
			}
			return null;
		}
#endregion
	}
}
