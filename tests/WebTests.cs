/*
 * Drives the web forms site over HTTP the way a browser does, one page at a time. Get and Post
 * both pass the response to Show, which asserts a 200 status and stores the final path and HTML.
 * Post rebuilds its form from that stored HTML and posts back to the stored path, so each Post
 * acts on the page last fetched. AddAndOpen chains the list, insert and select steps, and the
 * tests build on it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The page jobs over HTTP against the site that start.sh serves on 127.0.0.1:8080.
    /// </summary>
    public class WebTests
    {
        /// <summary>
        /// One client serves every request of a test; with the default handler it follows
        /// redirects, so a redirecting postback lands on the target page.
        /// </summary>
        private HttpClient m_Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        private string m_Path;
        private string m_Html;

        private void Get(string path)
        {
            Show(m_Client.GetAsync(path).Result);
        }

        /// <summary>
        /// Posts the form back as a browser does: its hidden and text fields, the text fields
        /// filled in order with texts where given, and the pressed button or postback event.
        /// </summary>
        private void Post(string button, string eventArgument = null, params string[] texts)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            int text = 0;
            // Inputs are taken in page order; only hidden and text ones are sent, so submit
            // buttons other than the pressed one are left out.
            foreach (Match input in Regex.Matches(m_Html, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                string value = WebUtility.HtmlDecode(Attribute(input.Value, "value"));
                // Texts fill text boxes in order, so ("Ann", "Web", "41") sets the first three;
                // any later boxes keep their page value.
                if (type == "text" && text < texts.Length)
                    value = texts[text++];
                // A non-null eventArgument marks a link-style postback, so the control name goes
                // into __EVENTTARGET instead of being sent as a button.
                if (name == "__EVENTTARGET" && eventArgument != null)
                    value = button;
                else if (name == "__EVENTARGUMENT" && eventArgument != null)
                    value = eventArgument;
                if (type == "hidden" || type == "text")
                    form.Add(new KeyValuePair<string, string>(name, value));
            }
            // A plain button click is sent as its name with any non-empty value.
            if (eventArgument == null)
                form.Add(new KeyValuePair<string, string>(button, "x"));
            Show(m_Client.PostAsync(m_Path, new FormUrlEncodedContent(form)).Result);
        }

        private static string Attribute(string element, string name)
        {
            // The leading space stops a match inside a longer attribute name; a missing attribute
            // gives an empty string.
            return Regex.Match(element, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
        }

        private void Show(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The request URI after redirects, so m_Path names the page actually shown.
            m_Path = response.RequestMessage.RequestUri.PathAndQuery;
            m_Html = response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Adds a person through the insert form and opens them from the list; returns their Id.
        /// </summary>
        private string AddAndOpen(string firstName)
        {
            Get("PersonList.aspx");
            // An empty argument still counts as a postback, unlike null.
            Post("lbAdd", "");
            Assert.Equal("/PersonEdit.aspx?mode=new", m_Path);
            Post("dvPerson$btnInsert", null, firstName, "Web", "41");
            Assert.Equal("/PersonList.aspx", m_Path);
            // Group 1 is the row index in the encoded Select$ postback link, group 2 the Id cell
            // of the row holding this person.
            Match row = Regex.Match(m_Html, @"Select\$(\d+)&#39;\)"">Select</a></td><td>(\d+)</td><td>" + firstName + "</td><td>Web</td><td>41</td>");
            Assert.True(row.Success, "the list shows " + firstName);
            Post("gvPersonList", "Select$" + row.Groups[1].Value);
            Assert.Equal("/PersonEdit.aspx?Id=" + row.Groups[2].Value, m_Path);
            Assert.Contains("<td>" + firstName + "</td>", m_Html);
            return row.Groups[2].Value;
        }

        [Fact]
        public void AddListAndOpenAPerson()
        {
            // A random suffix keeps the name unique, so rows left by earlier runs cannot match.
            string first = "Add" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AddAndOpen(first);
            Post("dvPerson$btnViewAll");
            Assert.Equal("/PersonList.aspx", m_Path);
        }

        [Fact]
        public void AnInvalidPersonListsTheBrokenRuleAndIsNotStored()
        {
            Get("PersonEdit.aspx?mode=new");
            // An empty first name and age 0 each break a rule.
            Post("dvPerson$btnInsert", null, "", "Nameless", "0");
            Assert.Contains("<li>First Name is a required field.</li>", m_Html);
            Assert.Contains("<li>A person has to be at least 1 year old.</li>", m_Html);
            Get("PersonList.aspx");
            Assert.DoesNotContain("Nameless", m_Html);
        }

        [Fact]
        public void EditUpdateCancelAndDelete()
        {
            string first = "Edit" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string id = AddAndOpen(first);
            Post("dvPerson$btnEdit");
            Post("dvPerson$btnUpdate", null, first, "Changed", "42");
            Assert.Contains("Entity has changed.", m_Html);
            Assert.Contains("Rows affected: 1", m_Html);
            Assert.Contains("<td>Changed</td>", m_Html);
            Assert.Contains("dvPerson$btnEdit", m_Html);

            Post("dvPerson$btnEdit");
            // New texts are typed and then cancelled; the stored values must stay.
            Post("dvPerson$btnCancel", null, first, "Dropped", "43");
            Assert.Contains("<td>Changed</td>", m_Html);
            Assert.DoesNotContain("Dropped", m_Html);
            Get("PersonList.aspx");
            Assert.Contains("<td>" + first + "</td><td>Changed</td><td>42</td>", m_Html);

            Get("PersonEdit.aspx?Id=" + id);
            Post("dvPerson$btnDelete");
            Assert.Equal("/PersonList.aspx", m_Path);
            Assert.DoesNotContain(first, m_Html);
            // After the delete, the Id must no longer open an editable person.
            Get("PersonEdit.aspx?Id=" + id);
            Assert.DoesNotContain("dvPerson$btnEdit", m_Html);
        }
    }
}
