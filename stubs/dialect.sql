-- Stands in for what SQL Server and Informix do implicitly that PostgreSQL does not: loaded into every
-- database before its schema (by stubs/db.sh). Strings convert to numbers and dates wherever a column
-- needs one (an empty string becomes NULL, as Informix takes it), GETDATE() is the local time, and a
-- datetime plus a number adds that many days.
CREATE FUNCTION str_int(text) RETURNS integer AS $$ SELECT int4in(NULLIF(btrim($1), '')::cstring) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_num(text) RETURNS numeric AS $$ SELECT numeric_in(NULLIF(btrim($1), '')::cstring, 0, -1) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_ts(text) RETURNS timestamp AS $$ SELECT timestamp_in(NULLIF(btrim($1), '')::cstring, 0, -1) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_date(text) RETURNS date AS $$ SELECT date_in(NULLIF(btrim($1), '')::cstring) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_int(bpchar) RETURNS integer AS $$ SELECT int4in(NULLIF(btrim($1), '')::cstring) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_num(bpchar) RETURNS numeric AS $$ SELECT numeric_in(NULLIF(btrim($1), '')::cstring, 0, -1) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_ts(bpchar) RETURNS timestamp AS $$ SELECT timestamp_in(NULLIF(btrim($1), '')::cstring, 0, -1) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION str_date(bpchar) RETURNS date AS $$ SELECT date_in(NULLIF(btrim($1), '')::cstring) $$ LANGUAGE sql IMMUTABLE;
CREATE CAST (text AS integer) WITH FUNCTION str_int(text) AS IMPLICIT;
CREATE CAST (text AS numeric) WITH FUNCTION str_num(text) AS IMPLICIT;
CREATE CAST (text AS timestamp) WITH FUNCTION str_ts(text) AS IMPLICIT;
CREATE CAST (varchar AS integer) WITH FUNCTION str_int(text) AS IMPLICIT;
CREATE CAST (varchar AS numeric) WITH FUNCTION str_num(text) AS IMPLICIT;
CREATE CAST (varchar AS timestamp) WITH FUNCTION str_ts(text) AS IMPLICIT;
CREATE CAST (bpchar AS integer) WITH FUNCTION str_int(bpchar) AS IMPLICIT;
CREATE CAST (bpchar AS numeric) WITH FUNCTION str_num(bpchar) AS IMPLICIT;
CREATE CAST (bpchar AS timestamp) WITH FUNCTION str_ts(bpchar) AS IMPLICIT;
-- Dates take strings only where a value is stored: an implicit text-to-date cast would make
-- timestamp-to-string comparisons ambiguous (date = string still works, through timestamp).
CREATE CAST (text AS date) WITH FUNCTION str_date(text) AS ASSIGNMENT;
CREATE CAST (varchar AS date) WITH FUNCTION str_date(text) AS ASSIGNMENT;
CREATE CAST (bpchar AS date) WITH FUNCTION str_date(bpchar) AS ASSIGNMENT;

CREATE FUNCTION getdate() RETURNS timestamp AS $$ SELECT LOCALTIMESTAMP $$ LANGUAGE sql STABLE;
CREATE FUNCTION ts_add_days(timestamp, numeric) RETURNS timestamp AS $$ SELECT $1 + $2 * interval '1 day' $$ LANGUAGE sql IMMUTABLE;
CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = ts_add_days);

-- Informix stores an empty string bound for a nullable number or date as NULL. The columns that take
-- one are text in db/ and list themselves in a table's empty_as_null trigger.
CREATE FUNCTION empty_as_null() RETURNS trigger AS $$
DECLARE c text;
BEGIN
  FOREACH c IN ARRAY TG_ARGV LOOP
    IF to_jsonb(NEW) ->> c = '' THEN NEW := jsonb_populate_record(NEW, jsonb_build_object(c, NULL)); END IF;
  END LOOP;
  RETURN NEW;
END $$ LANGUAGE plpgsql;

-- @@IDENTITY (rewritten to this by stubs/dbproxy.py): the last identity this session made, NULL before any.
CREATE FUNCTION last_identity() RETURNS bigint AS $$
BEGIN
  RETURN lastval();
EXCEPTION WHEN object_not_in_prerequisite_state THEN
  RETURN NULL;
END $$ LANGUAGE plpgsql;
