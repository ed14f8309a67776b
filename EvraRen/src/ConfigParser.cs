/*
 * Reads a comma-separated site list into SiteInfo records, one per line, until end of file or the
 * first line that fails to parse; records read before that point are kept.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Netpromax;

namespace EvraRen
{
	public class ConfigParser
	{
		public ArrayList sites;
		
		public ConfigParser(String filename)
		{
			TextReader reader;
			try
			{
				// The list is created before the file is opened, so a failed open leaves an empty
				// list rather than null.
				sites=new ArrayList();
				reader=new StreamReader(filename);
			}
			catch (Exception e)
			{
				MessageBox.Show("Error In Config Parser:"+e.Message);
				return;
			}
			while (true)
			{
				try
				{
					String line=reader.ReadLine();
					string[] tokens=line.Split(',');
					SiteInfo site=new SiteInfo();
					// Field 0 is skipped; fields 1 to 5 fill the record.
					site.ip=tokens[1];
					// Port values outside the UInt16 range throw and end parsing here.
					site.port=Convert.ToUInt16(tokens[2]);
					site.username=tokens[3];
					site.password=tokens[4];
					site.sitecode=tokens[5];
					sites.Add(site);
				}
				catch(Exception)
				{
					break;
				}
				
			}
			reader.Close();
		}
		
	}
}
