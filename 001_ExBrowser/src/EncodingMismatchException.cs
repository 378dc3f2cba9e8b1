/*
 * Exception that carries an Encoding, which the catcher reads back through GetEncoding.
 */
using System;
using System.Text;

internal sealed class EncodingMismatchException : Exception {
	private Encoding _encoding;

	internal EncodingMismatchException(Encoding encoding) {
		_encoding = encoding;
	}

	internal Encoding GetEncoding() {
		return _encoding;
	}
}
