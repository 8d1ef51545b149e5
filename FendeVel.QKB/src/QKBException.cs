/*
 * Turns knowledge base failures into exceptions. QKBError pairs a return code with a message, and
 * QKBException carries an array of these plus a comment, copied from a native C string or taken as
 * given. Only the first constructor fills Errors, and none of them passes the comment to the base
 * Exception.
 */
using System;

namespace FendeVel.QKB
{
	public class QKBError
	{
		private int _rc;
		private string _msg;

		public int Rc => _rc;
		public string Msg => _msg;

		internal QKBError(int rc, string msg)
		{
			_rc = rc;
			_msg = msg;
		}
	}

	public class QKBException : Exception
	{
		private QKBError[] _errors;
		private string _comment;

		public QKBError[] Errors => _errors;
		public String Comment => _comment;

		internal unsafe QKBException(int rc, string msg, sbyte* comment)
		{
			_comment = new String(comment);
			_errors = new[] {new QKBError(rc, msg)};

		}

		internal unsafe QKBException(sbyte* comment)
		{
			_errors = null;
			_comment = new String(comment);
		}

		internal QKBException(String comment)
		{
			_errors = null;
			_comment = comment;
		}
	}
}
