/*
 * Checks that JsonFragment writes nested objects, arrays, escapes, embedded fragments and
 * pre-serialized text as compact JSON, and that JsonWriter throws when a value is written where a
 * key is due.
 */
using System;
using System.IO;
using Wellezo.Core.JsonUtil;
using Xunit;

namespace GameTests
{
	public class JsonWriterTests
	{
		[Fact]
		public void NestedDocumentIsWrittenAsCompactJson()
		{
			JsonFragment inner = new JsonFragment();
			inner.ObjectBegin();
			inner.Put("ok", true);
			inner.ObjectEnd();

			JsonFragment json = new JsonFragment();
			json.ObjectBegin();
			json.Put("name", "a\"b\n");
			json.ObjectKey("list");
			json.ArrayBegin();
			json.Write(1);
			json.Write(2.5);
			json.WriteNull();
			json.ArrayEnd();
			json.Put("inner", inner);
			json.PutSerialized("raw", "[true, {\"k\": -1e3}]");
			json.ObjectEnd();

			// The spaces in the raw text are gone from the output, so PutSerialized re-emits the
			// value compactly rather than copying it verbatim.
			Assert.Equal("{\"name\":\"a\\\"b\\n\",\"list\":[1,2.5,null],\"inner\":{\"ok\":true},\"raw\":[true,{\"k\":-1e3}]}", json.ToString());
		}

		[Fact]
		public void ValueWithoutKeyInNestedObjectThrows()
		{
			JsonWriter writer = new JsonWriter(new StringWriter());
			writer.ObjectBegin();
			writer.ObjectKey("a");
			writer.ObjectBegin();

			// The inner object was just opened and has no key yet, so a bare value is rejected.
			Assert.Throws<InvalidOperationException>(() => writer.Write(5));
		}
	}
}
